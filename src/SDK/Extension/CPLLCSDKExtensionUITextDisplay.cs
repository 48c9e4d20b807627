/*
 * Shows a labelled block of one or more text lines on a device page. The constructor fixes the
 * line count, and createUI writes a textDisplay element that refers to the text property. setText
 * keeps the text in _text, so text set before establishProperties is copied into the property when
 * it is created.
 */
using System;
using System.Linq;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A labelled text of one or more lines.
    /// </summary>
    public class CPLLCSDKExtensionUITextDisplay : CPLLCSDKExtensionUIBase
    {
        #region Constants

        public const string prText = "text";

        #endregion

        #region Constructors

        public CPLLCSDKExtensionUITextDisplay(ICPLLCOwner owner, string type, int id, int lines)
        {
            this.onConstruct(owner, type, id);

            Prefix = "SOLNOTEC_WLED_TextDisplay";
            // A count of zero or less becomes one, so the markup always asks for at least one
            // line.
            _lines = Math.Max(1, lines);
        }

        #endregion

        #region Event Callbacks

        public override void establishProperties()
        {
            _property = addProperty<string>(prText);
            _property.Value = _text;
        }

        //! Only the first lines the display has are shown, one a line
        public void setText(string line1, string line2, string line3, string line4)
        {
            // Example: with _lines 2 and lines "A", null, "C", "D", Take keeps "A" and null, and
            // null becomes empty. The join gives "A\n", which TrimEnd cuts to "A", so trailing
            // empty lines are dropped while empty lines between texts stay.
            _text = string.Join("\n", new[] { line1, line2, line3, line4 }.Take(_lines).Select(item => item ?? string.Empty)).TrimEnd('\n');

            onConsole?.Invoke($"{Id}<{Type}> setText: {_text}");

            if (_property != null)
                _property.Value = _text;
        }

        #endregion

        #region User-Interface

        public override string createUI(int indent = 12)
        {
            return $"{CPLLCSDKUIX.pad(indent)}<textDisplay label=\"{CPLLCSDKUIX.escape(Type)}\" text=\"{key(prText)}\" lines=\"{_lines}\"/>\n";
        }

        public override void initializeUI()
        {
            if (_property != null)
                _property.Value = _text;
        }

        #endregion

        #region Object Members

        private int _lines;
        private string _text = string.Empty;
        private SOLNOTECProperty<string> _property;

        #endregion
    }
}
