/*
 * Builds a device page as markup strings that callers join in order. uiHeader opens the ui
 * element, pages and groups are wrapped by their Begin and End pieces, and uiFooter adds the
 * alerts and closes the ui element. Each piece ends with a newline, indents are counts of spaces
 * from pad, names pass through escape, and flags are written as true or false. CPLLCSDKUIXButton
 * only holds the settings of one button.
 */
using System;
using System.Security;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// Markup pieces of a page. The page is one XML element: the header opens it and the footer,
    /// which holds the alerts, closes it. Every Begin has its End.
    /// </summary>
    public static class CPLLCSDKUIX
    {
        #region Page

        public static string uiHeader(bool hasHome, bool hasRoom, bool hasBack = false, bool hasTileOnly = false, bool hasPin = false)
        {
            return $"<ui home=\"{flag(hasHome)}\" room=\"{flag(hasRoom)}\" back=\"{flag(hasBack)}\" tileOnly=\"{flag(hasTileOnly)}\" pin=\"{flag(hasPin)}\">\n";
        }

        public static string uiPageBegin(string name, bool isMain)
        {
            return $"   <page name=\"{escape(name)}\" main=\"{flag(isMain)}\">\n";
        }

        public static string uiPageEnd()
        {
            return "   </page>\n";
        }

        public static string uiFooter(string alerts)
        {
            // alerts is inserted as given, without escaping, so it must already be markup with its
            // own line ends.
            return "   <alerts>\n" + alerts + "   </alerts>\n</ui>\n";
        }

        #endregion

        #region Groups

        public static string uiControlGroupBegin(string name, int indent)
        {
            return $"{pad(indent)}<controlGroup name=\"{escape(name)}\">\n";
        }

        public static string uiControlGroupBegin(int indent)
        {
            // Variant without a name attribute, for groups that have no title.
            return $"{pad(indent)}<controlGroup>\n";
        }

        public static string uiControlGroupEnd(int indent)
        {
            return $"{pad(indent)}</controlGroup>\n";
        }

        public static string uiButtonGroupBegin(int indent)
        {
            return $"{pad(indent)}<buttonGroup>\n";
        }

        public static string uiButtonGroupEnd(int indent)
        {
            return $"{pad(indent)}</buttonGroup>\n";
        }

        #endregion

        #region Helpers

        public static string pad(int indent)
        {
            // A negative indent gives no padding rather than an exception from the string
            // constructor.
            return new string(' ', Math.Max(0, indent));
        }

        public static string flag(bool value)
        {
            return value ? "true" : "false";
        }

        public static string escape(string text)
        {
            // Null becomes an empty string. SecurityElement.Escape turns <, >, &, quote and
            // apostrophe into XML entities, so a quote in a name cannot end the attribute.
            return SecurityElement.Escape(text ?? string.Empty);
        }

        #endregion
    }

    /// <summary>
    /// The appearance of a button on a page.
    /// </summary>
    public class CPLLCSDKUIXButton
    {
        public int index { get; set; }
        public bool hasAction { get; set; }
        public bool hasNavigation { get; set; }
        public bool hasStatusIcon { get; set; }
        public string navigation { get; set; } = string.Empty;
        public string text { get; set; } = string.Empty;
        public string uiText { get; set; } = string.Empty;
        public string icon { get; set; } = string.Empty;
        public bool active { get; set; }
        //! The button's texts are fixed in the markup instead of being properties
        public bool noAttributes { get; set; }
    }
}
