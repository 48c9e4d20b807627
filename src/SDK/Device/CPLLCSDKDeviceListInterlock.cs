/*
 * Swaps in an interlock UI list for the device button list, exposing its current selection and
 * forwarding mode changes to it, with console traces.
 */
using System.Timers;
using Crestron.SimplSharp;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.BaseClass;
using Crestron.SimplSharp.CrestronIO;
using Newtonsoft.Json;
using System.ComponentModel.Design;

namespace SOLNOTEC.SDK.Device
{
    public class CPLLCSDKDeviceListInterlock : CPLLCSDKDeviceButtonList
    {
        public CPLLCSDKDeviceListInterlock(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10):base(owner, device, item, number)
        {
        }

        protected override CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            onConsole?.Invoke($"{getDevice().Name} {item} {number}");
            // Current and setMode rely on _list being this interlock type.
            return new CPLLCSDKExtensionUIListInterlock(getOwner(), getSettings().coverType, 100, item, number);
        }

        /// <summary>
        /// Empty string when _list is another type or its Current is null.
        /// </summary>
        public string Current { get { return (_list as CPLLCSDKExtensionUIListInterlock)?.Current ?? string.Empty; } }
        /// <summary>
        /// Does nothing beyond logging when _list is not an interlock list.
        /// </summary>
        public void setMode(string mode)
        {
            onConsole?.Invoke("CPLLCSDKDeviceListInterlock: " + getDevice().Name + " ... setMode: " + mode);
            (_list as CPLLCSDKExtensionUIListInterlock)?.setMode(mode);
        }
    }
}
