using System;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A plain button with the text and icon of its appearance; a press from the host calls
    /// onButtonPressed.
    /// </summary>
    public class CPLLCSDKExtensionUIButton : CPLLCSDKExtensionUIStatusButton
    {
        #region Constructors

        public CPLLCSDKExtensionUIButton(ICPLLCOwner owner, string type, int id, CPLLCSDKUIXButton appearance) : base(owner, type, id, appearance)
        {
            Prefix = "SOLNOTEC_WLED_Button";
        }

        #endregion

        #region User-Interface

        public override string createUI(int indent = 12)
        {
            return $"{CPLLCSDKUIX.pad(indent)}<button text=\"{CPLLCSDKUIX.escape(Value.uiText)}\" icon=\"{CPLLCSDKUIX.escape(Value.icon)}\" active=\"{CPLLCSDKUIX.flag(Value.active)}\" action=\"{key(caPress)}\"/>\n";
        }

        #endregion
    }
}
