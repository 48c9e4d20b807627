/*
 * Builds a pop-up of choices for the page and maps a choice sent by the host back to that choice's
 * index. Choices are collected with addChoice before createUI, which writes one choice element per
 * entry together with its index. establishProperties registers the title property and
 * establishActions registers the choose action, both under names made by key. A choice is acted on
 * only after Link has made the control active, and it is reported through onButtonPressed.
 */
using System;
using System.Collections.Generic;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A titled pop-up of choices, shown as an alert of the page. A choice from the host, by its
    /// index or its text, calls onButtonPressed with the index.
    /// </summary>
    public class CPLLCSDKExtensionUIActionSelector : CPLLCSDKExtensionUIBase
    {
        #region Constants

        public const string prTitle = "title";
        public const string caChoose = "choose";

        #endregion

        #region Constructors

        public CPLLCSDKExtensionUIActionSelector(ICPLLCOwner owner, string type, int id, string title)
        {
            this.onConstruct(owner, type, id);

            // The prefix is set after onConstruct, so key gives names such as
            // SOLNOTEC_WLED_ActionSelector3.title for id 3.
            Prefix = "SOLNOTEC_WLED_ActionSelector";
            _titleText = title ?? string.Empty;
        }

        #endregion

        #region Properties

        public Action<int> onButtonPressed;

        //! The name the page navigates to, to show this selector
        public string Show { get => key("show"); }

        #endregion

        #region Event Callbacks

        public void addChoice(string choice)
        {
            _choices.Add(choice ?? string.Empty);
        }

        public override void establishProperties()
        {
            onConsole?.Invoke($"{Id}<{Type}> establishing properties.");

            _title = addProperty<string>(prTitle);
            _title.Value = _titleText;
        }

        public override void establishActions()
        {
            onConsole?.Invoke($"{Id}<{Type}> establishing actions: choices={_choices.Count}");

            // Removing the old entry first lets establishActions run again for the same name.
            removeAction(caChoose);
            this.addSequenceAction<string>(caChoose, Type, "Choice", choose);
        }

        private void choose(string value)
        {
            onConsole?.Invoke($"{Id}<{Type}> choose: {value}, active={isActive}");

            int index;

            // A number is taken as the index itself. Any other text is matched to a choice
            // ignoring case and surrounding spaces, so with choices Red and Blue, " blue " gives 1
            // and "1" gives 1 as well.
            if (!int.TryParse(value, out index))
                index = _choices.FindIndex(item => string.Equals(item, value?.Trim(), StringComparison.OrdinalIgnoreCase));

            // Nothing is called for an out-of-range number, such as 5 with two choices, for an
            // unknown text, where FindIndex gives -1, or for any choice that arrives before Link.
            if (!isActive || index < 0 || index >= _choices.Count)
                return;

            onButtonPressed?.Invoke(index);
        }

        public void setTitle(string title)
        {
            onConsole?.Invoke($"{Id}<{Type}> setTitle: {title}");

            _titleText = title ?? string.Empty;

            if (_title != null)
                _title.Value = _titleText;
        }

        #endregion

        #region User-Interface

        public override string createUI(int indent = 12)
        {
            onConsole?.Invoke($"{Id}<{Type}> creating UI: indent={indent}");

            string text = $"{CPLLCSDKUIX.pad(indent)}<alert name=\"{Show}\" title=\"{key(prTitle)}\" action=\"{key(caChoose)}\">\n";

            // The index written here is what the host sends back to choose; choices added after
            // createUI do not appear in this markup.
            for (int i = 0; i < _choices.Count; i++)
                text += $"{CPLLCSDKUIX.pad(indent + 3)}<choice index=\"{i}\" text=\"{CPLLCSDKUIX.escape(_choices[i])}\"/>\n";

            return text + $"{CPLLCSDKUIX.pad(indent)}</alert>\n";
        }

        public override void initializeUI()
        {
            onConsole?.Invoke($"{Id}<{Type}> initializing UI.");

            if (_title != null)
                _title.Value = _titleText;
        }

        #endregion

        #region Object Members

        private readonly List<string> _choices = new List<string>();
        private string _titleText;
        private SOLNOTECProperty<string> _title;

        #endregion
    }
}
