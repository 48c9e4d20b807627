/*
 * Collects symbols typed on a keypad into a growing text and reports the whole text after each
 * addition. The action is registered under the sequence name given to the constructor. It filters
 * the input down to the keypad's symbols, appends what remains to Value and updates the value
 * property. clear empties the text without reporting it.
 */
using System;
using System.Linq;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A keypad of symbols. Each typed symbol is added to Value, and onValueChanged reports it.
    /// </summary>
    public class CPLLCSDKExtensionUIKeypad : CPLLCSDKExtensionUIBase
    {
        #region Constants

        public const string prValue = "value";

        #endregion

        #region Constructors

        public CPLLCSDKExtensionUIKeypad(ICPLLCOwner owner, string type, int id, string symbols, string sequence)
        {
            this.onConstruct(owner, type, id);

            Prefix = "SOLNOTEC_WLED_Keypad";
            _symbols = symbols ?? string.Empty;
            _sequence = sequence;
        }

        #endregion

        #region Properties

        public Action<string> onValueChanged;

        public string Value { get => _text; }

        #endregion

        #region Event Callbacks

        public override void establishProperties()
        {
            _value = addProperty<string>(prValue);
            _value.Value = _text;
        }

        public override void establishActions()
        {
            removeAction(_sequence);
            this.addSequenceAction<string>(_sequence, Type, "Typed symbols", type);
        }

        //! Symbols the keypad does not have are ignored
        private void type(string symbols)
        {
            // Input order is kept and unknown characters are dropped: with symbols "123456789*0#",
            // "1a2#" becomes "12#".
            var typed = new string((symbols ?? string.Empty).Where(item => _symbols.IndexOf(item) >= 0).ToArray());

            onConsole?.Invoke($"{Id}<{Type}> type: {symbols} -> {typed}");

            // Input with no known symbol, including empty or null input, changes nothing and
            // reports nothing.
            if (typed.Length == 0)
                return;

            show(_text + typed);
            // The whole text so far is reported, not only the new symbols: typing "1" and then "2"
            // reports "1" and then "12".
            onValueChanged?.Invoke(_text);
        }

        public void clear()
        {
            // No onValueChanged is raised when the text is cleared.
            show(string.Empty);
        }

        private void show(string text)
        {
            _text = text;

            if (_value != null)
                _value.Value = text;
        }

        #endregion

        #region User-Interface

        public override string createUI(int indent = 12)
        {
            // The action name is the sequence text passed through key, the same name that
            // establishActions registers.
            return $"{CPLLCSDKUIX.pad(indent)}<keypad label=\"{CPLLCSDKUIX.escape(Type)}\" symbols=\"{CPLLCSDKUIX.escape(_symbols)}\" value=\"{key(prValue)}\" action=\"{key(_sequence)}\"/>\n";
        }

        public override void initializeUI()
        {
            show(_text);
        }

        #endregion

        #region Object Members

        private string _symbols;
        private string _sequence;
        private string _text = string.Empty;
        private SOLNOTECProperty<string> _value;

        #endregion
    }
}
