using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A list of number buttons labelled from a device, each with the item text as its button.
    /// A press from the host reports the button's index through onButtonPressed.
    /// </summary>
    public class CPLLCSDKExtensionUIButtonList : CPLLCSDKExtensionUIListStatusButton
    {
        #region Constructors

        public CPLLCSDKExtensionUIButtonList(ICPLLCOwner owner, string type, int id, string item, int number) : base(owner, type, id, number, true)
        {
            _item = item ?? string.Empty;
        }

        #endregion

        #region Properties

        public List<string> Labels { get => _labels; }

        #endregion

        #region User-Interface

        //! Shows the first number labels; the status of each is given by getStatus
        public void setLabels(IEnumerable<string> labels)
        {
            _labels = (labels ?? Enumerable.Empty<string>()).Take(Maximum).ToList();

            onConsole?.Invoke($"{Id}<{Type}> setLabels: {string.Join(", ", _labels)}");

            setCount(_labels.Count);

            for (int i = 0; i < _labels.Count; i++)
                setItem(i, _labels[i], getStatus(i), _item);
        }

        protected virtual string getStatus(int index)
        {
            return string.Empty;
        }

        #endregion

        #region Object Members

        private string _item;
        private List<string> _labels = new List<string>();

        #endregion
    }

    /// <summary>
    /// A button list where exactly one entry is current: setMode marks the entry with that label and
    /// unmarks the rest.
    /// </summary>
    public class CPLLCSDKExtensionUIListInterlock : CPLLCSDKExtensionUIButtonList
    {
        #region Constants

        public const string cCurrent = "Current";

        #endregion

        #region Constructors

        public CPLLCSDKExtensionUIListInterlock(ICPLLCOwner owner, string type, int id, string item, int number) : base(owner, type, id, item, number)
        {
        }

        #endregion

        #region Properties

        //! The label of the current entry, empty when none is
        public string Current { get => _current; }

        #endregion

        #region User-Interface

        public void setMode(string mode)
        {
            // An unknown mode leaves no entry current.
            _current = Labels.FirstOrDefault(item => item == mode) ?? string.Empty;

            onConsole?.Invoke($"{Id}<{Type}> setMode: {mode} -> {_current}");

            setLabels(Labels);
        }

        protected override string getStatus(int index)
        {
            return Labels[index] == _current && _current != string.Empty ? cCurrent : string.Empty;
        }

        #endregion

        #region Object Members

        private string _current = string.Empty;

        #endregion
    }
}
