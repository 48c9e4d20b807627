using System;
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// The screen attributes of a page: its title, its home and room buttons and whether it shows
    /// as a tile only. On retrieve they are written into the settings.
    /// </summary>
    public class CPLLCSDKExtensionUIScreen : CPLLCSDKExtensionUIBase
    {
        #region Constants

        public const string atTitle = "title";
        public const string atHome = "home";
        public const string atRoom = "room";
        public const string atTileOnly = "tileOnly";

        #endregion

        #region Constructors

        public CPLLCSDKExtensionUIScreen(ICPLLCOwner owner, string name, CPLLCSDKDeviceSettings settings, int id)
        {
            this.onConstruct(owner, name, id);

            Prefix = "SOLNOTEC_WLED_Screen";
            _settings = settings;
        }

        #endregion

        #region Event Callbacks

        public void establishAttributes()
        {
            onConsole?.Invoke($"{Id}<{Type}> establishing attributes.");

            Owner.nd.addString(key(atTitle), "Title", "The title of the page", Type);
            Owner.nd.addBoolean(key(atHome), "Home", "Shows the home button", _settings.hasHome, false, false);
            Owner.nd.addBoolean(key(atRoom), "Room", "Shows the room button", _settings.hasRoom, false, false);
            Owner.nd.addBoolean(key(atTileOnly), "Tile Only", "Shows the device as a tile only", _settings.hasTileOnly, false, false);
        }

        public void retrieveAttributes()
        {
            onConsole?.Invoke($"{Id}<{Type}> retrieving attributes.");

            // A blank title falls back to the device name.
            var title = Owner.nd.getString(key(atTitle)).Trim();

            _settings.uiTitle = title.Length > 0 ? title : Type;
            _settings.hasHome = Owner.nd.getBool(key(atHome));
            _settings.hasRoom = Owner.nd.getBool(key(atRoom));
            _settings.hasTileOnly = Owner.nd.getBool(key(atTileOnly));
        }

        #endregion

        #region Object Members

        private CPLLCSDKDeviceSettings _settings;

        #endregion
    }
}
