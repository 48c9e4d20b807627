/*
 * Locks a page behind a stored PIN and locks it again after a minute without use.
 * retrieveAttributes reads and trims the PIN and sets the lock according to whether one is set.
 * The enter action unlocks only on an exact match while locked and then starts the timer;
 * timerExtend restarts the timer while the page is unlocked. The timer callback and the action
 * both go through setLocked, which updates the locked property and raises onPinLocked or
 * onPinUnLocked only when the state actually flips.
 */
using System;
using System.Threading;
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A PIN attribute. With a PIN the page is locked until the PIN is entered, and locks again
    /// after cTimeoutSeconds without use; timerExtend pushes that time back.
    /// </summary>
    public class CPLLCSDKExtensionUIPinCode : CPLLCSDKExtensionUIBase
    {
        #region Constants

        public const int cTimeoutSeconds = 60;
        public const string atPin = "pin";
        public const string prLocked = "locked";
        public const string caEnter = "enter";

        #endregion

        #region Constructors

        public CPLLCSDKExtensionUIPinCode(ICPLLCOwner owner, string name, CPLLCSDKDeviceSettings settings, int id)
        {
            this.onConstruct(owner, name, id);

            Prefix = "SOLNOTEC_WLED_PinCode";
            // The timer is created without a due time, so it does not fire until Change starts it,
            // and its callback then runs on a thread-pool thread.
            _timer = new Timer((state) => setLocked(true));
        }

        #endregion

        #region Properties

        public Action onPinLocked;
        public Action onPinUnLocked;

        public bool hasPinCode { get => _pin.Length > 0; }
        public bool isLocked { get => _locked; }

        #endregion

        #region Event Callbacks

        public override void Dispose()
        {
            base.Dispose();
            _timer.Dispose();
        }

        public void establishAttributes()
        {
            Owner.nd.addString(key(atPin), "PIN", "Locks the page until the PIN is entered", string.Empty);
        }

        public void retrieveAttributes()
        {
            // Spaces around the stored PIN are ignored, and entered PINs are trimmed too, so "
            // 1234 " matches 1234.
            _pin = Owner.nd.getString(key(atPin)).Trim();

            onConsole?.Invoke($"{Id}<{Type}> retrieved attributes: hasPinCode={hasPinCode}");

            // A page with a PIN starts locked.
            setLocked(hasPinCode);
        }

        public override void establishProperties()
        {
            _property = addProperty<bool>(prLocked);
            _property.Value = _locked;
        }

        public override void establishActions()
        {
            removeAction(caEnter);
            this.addSequenceAction<string>(caEnter, "PIN", "Unlocks the page", enter);
        }

        private void enter(string pin)
        {
            onConsole?.Invoke($"{Id}<{Type}> enter: locked={_locked}");

            // A wrong PIN, or any PIN while the page is unlocked, is ignored without a report.
            if (!_locked || (pin ?? string.Empty).Trim() != _pin)
                return;

            setLocked(false);
            timerExtend();
        }

        public void timerExtend()
        {
            if (hasPinCode && !_locked)
                _timer.Change(cTimeoutSeconds * 1000, Timeout.Infinite);
        }

        private void setLocked(bool locked)
        {
            // Locking an already locked page, or unlocking an unlocked one, raises no callback.
            if (locked == _locked)
                return;

            onConsole?.Invoke($"{Id}<{Type}> locked={locked}");

            _locked = locked;

            if (_property != null)
                _property.Value = locked;

            if (locked)
                onPinLocked?.Invoke();
            else
                onPinUnLocked?.Invoke();
        }

        #endregion

        #region User-Interface

        public override string createUI(int indent = 12)
        {
            // Without a PIN, no entry field is written to the page.
            return hasPinCode ? $"{CPLLCSDKUIX.pad(indent)}<pinEntry locked=\"{key(prLocked)}\" action=\"{key(caEnter)}\"/>\n" : string.Empty;
        }

        public override void initializeUI()
        {
            updateUI(true, true);
        }

        public void updateUI(bool visible, bool enabled)
        {
            if (_property != null)
                _property.Value = _locked;
        }

        #endregion

        #region Object Members

        private string _pin = string.Empty;
        private bool _locked;
        private Timer _timer;
        private SOLNOTECProperty<bool> _property;

        #endregion
    }
}
