using System;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// The adapter for a device whose page is a list of buttons. The list is made by newList; a
    /// press on the page tells the device which button.
    /// </summary>
    public class CPLLCSDKDeviceButtonList : ICPLLCDevice, ICPLLCDeviceExtension
    {
        #region Constructors

        public CPLLCSDKDeviceButtonList(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number)
        {
            _owner = owner;
            _device = device;
            _list = newList(item, number);
        }

        #endregion

        #region Properties

        public Action<string> onConsole;
        public Action<string, Exception> onException;

        public SOLNOTECListButtonsDevice getDevice() { return _device; }
        public ICPLLCOwner getOwner() { return _owner; }
        public CPLLCSDKDeviceSettings getSettings() { return _owner.Settings; }

        #endregion

        #region Lifecycle

        protected virtual CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            return new CPLLCSDKExtensionUIButtonList(getOwner(), getSettings().coverType, 100, item, number);
        }

        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            _owner.beginExtension(true, false);
            _owner.endExtension(func);
        }

        public void RetrieveAttributes()
        {
            onConsole?.Invoke($"CPLLCSDKDeviceButtonList.{_device.Name}.RetrieveAttributes");
            _list.setLabels(_device.buttons);
        }

        public void establishProperties()
        {
            _owner.Base.establishPropertiesUI();
            _owner.Base.establishPropertiesMain();
            _list.establishProperties();
        }

        public void establishActions()
        {
            _list.establishActions();
        }

        public void establishEvents()
        {
            _list.establishEvents();
        }

        public void Link()
        {
            onConsole?.Invoke($"CPLLCSDKDeviceButtonList.{_device.Name}.Link");
            _list.onConsole = onConsole;
            _list.onException = onException;
            _list.onButtonPressed = press;
            _list.Link(getSettings().isTesting);
            _list.initializeUI();
            showPage();
        }

        public void handleInitialization()
        {
            _owner.isInitialized = true;
            update();
        }

        //! The device changed: its labels and page are shown again, unless the licence is refused
        public void update()
        {
            onConsole?.Invoke($"CPLLCSDKDeviceButtonList.{_device.Name}.update licensed={_owner.isLicensed}");
            if (!_owner.isLicensed)
                return;
            RetrieveAttributes();
            showPage();
        }

        public void licenseStateChanged(bool state)
        {
            onConsole?.Invoke($"CPLLCSDKDeviceButtonList.{_device.Name}.licenseStateChanged {state}");
        }

        public void Dispose()
        {
            _list.Dispose();
        }

        #endregion

        #region User-Interface

        private void showPage()
        {
            using (_owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                ((SOLNOTECProperty<string>)_owner.Properties[CPLLCSDKDeviceNames.ui]).Value = CPLLCSDKUIX.uiHeader(getSettings().hasHome, getSettings().hasRoom) + CPLLCSDKUIX.uiPageBegin(CPLLCSDKDeviceNames.uiScreenName, true) + _list.createUI(6) + CPLLCSDKUIX.uiPageEnd() + CPLLCSDKUIX.uiFooter(string.Empty);
                ((SOLNOTECProperty<string>)_owner.Properties[CPLLCSDKDeviceNames.feedbackUiTitle]).Value = _device.Name;
            }
        }

        private void press(int index)
        {
            onConsole?.Invoke($"CPLLCSDKDeviceButtonList.{_device.Name}.press {index}");
            _device.setButton(index);
        }

        #endregion

        #region Object Members

        private ICPLLCOwner _owner;
        private SOLNOTECListButtonsDevice _device;
        protected CPLLCSDKExtensionUIButtonList _list;

        #endregion
    }
}
