/*
 * Builds a fixed pool of status buttons, one per slot up to a maximum, and renders only the first
 * Count of them, forwarding a press on any button to onButtonPressed as its zero-based slot index.
 * The pool size is fixed in the constructor, while setCount later picks how many slots are drawn
 * and setItem fills a slot's label, status, icon and button text. Callbacks are wired in Link, so
 * presses reach onButtonPressed only after Link has run. Actions and events are set up for the
 * buttons only when hasAction and hasEvent are set, and the constructor sets both from its
 * hasAction argument.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Crestron.DeviceDrivers.EntityModel;

namespace SOLNOTEC.SDK.Extension
{
    public class CPLLCSDKExtensionUIListStatusButton : CPLLCSDKExtensionUIBase
    {
        #region Constants

        public const int cMaximum = 25;

        #endregion

        #region Constructors

        public CPLLCSDKExtensionUIListStatusButton(ICPLLCOwner owner, string type, int id, int maximum = cMaximum, bool hasAction = false, bool hasStatusIcon = false)
        {
            this.onConstruct(owner, type, id);

            // A negative maximum becomes zero, which builds no buttons.
            _maximum = Math.Max(0, maximum);

            this.hasAction = hasAction;
            this.hasEvent = hasAction;

            Prefix = "SOLNOTEC_WLED_ListStatusButton";

            for (int i = 0; i < Maximum; i++)
            {
                var appearance = new CPLLCSDKUIXButton() { index = i, hasAction = hasAction, hasNavigation = false, hasStatusIcon = hasStatusIcon };
                // Button i gets id + i and a type ending in i + 1, so ids are consecutive and type
                // suffixes start at 1.
                var item = new CPLLCSDKExtensionUIStatusButton(owner, $"{type}.{i + 1}", id + i, appearance);

                item.hasSequence = hasAction;
                item.hasEvent = hasAction;
                // Set on every button so the status text set through setItem is kept.
                item.keepStatus = true;

                Buttons.Add(item);
            }
        }

        #endregion

        #region Pressable

        public Action<int> onButtonPressed;

        #endregion

        #region Properties

        public List<CPLLCSDKExtensionUIStatusButton> Buttons { get => _buttons; private set => _buttons = value; }
        public Int32 Count { get => _count; private set => _count = value; }
        public Int32 Maximum { get => _maximum; private set => _maximum = value; }

        #endregion

        #region Event Callbacks

        public override void Dispose()
        {
            onConsole?.Invoke($"{Id}<{Type}> disposing.");

            foreach (var item in Buttons)
                item.Dispose();
        }

        public override void Link(Boolean isTesting = false)
        {
            onConsole?.Invoke($"{Id}<{Type}> Linking (test={isTesting}).");

            base.Link(isTesting);

            foreach (var item in Buttons)
            {
                // The appearance index equals the slot position set in the constructor, so each
                // press reports its own slot.
                int index = item.Value.index;

                item.onConsole = this.onConsole;
                item.onException = this.onException;
                item.onButtonPressed = () => { handlePress(index); };
            }
        }

        public override void establishProperties()
        {
            onConsole?.Invoke($"{Id}<{Type}> establishing properties: maximum={Maximum}");

            foreach (var item in Buttons)
                item.establishProperties();
        }

        public override void establishActions()
        {
            onConsole?.Invoke($"{Id}<{Type}> establishing actions: hasAction={hasAction}");

            if (!hasAction)
                return;

            foreach (var item in Buttons)
                item.establishActions();
        }

        protected virtual void handlePress(int index)
        {
            onConsole?.Invoke($"{Id}<{Type}> handlePress: index={index}");

            onButtonPressed?.Invoke(index);
        }

        public override void establishEvents()
        {
            onConsole?.Invoke($"{Id}<{Type}> establishing events: hasEvent={hasEvent}");

            if (!hasEvent)
                return;

            foreach (var item in Buttons)
                item.establishEvents();
        }

        #endregion

        #region User-Interface

        public override string createUI(int indent = 12)
        {
            onConsole?.Invoke($"{Id}<{Type}> creating UI: indent={indent}, count={Count}");

            // A single button is returned without a group wrapper, and zero buttons produce an
            // empty string.
            if (Count < 2)
                return Count == 1 ? Buttons[0].createUI(indent) : String.Empty;

            StringBuilder about = new StringBuilder();

            for (int i = 0; i < Count; i++)
            {
                // Buttons inside a group are indented three more than the group markers.
                about.Append(Buttons[i].createUI(indent + 3));
            }

            return CPLLCSDKUIX.uiControlGroupBegin(indent) + about.ToString() + CPLLCSDKUIX.uiControlGroupEnd(indent);
        }

        public void setCount(int count)
        {
            onConsole?.Invoke($"{Id}<{Type}> setCount: count={count}, maximum={Maximum}");

            // Clamped to the range 0 to Maximum; for example 60 with a maximum of 50 gives 50.
            Count = Math.Max(0, Math.Min(count, Maximum));
        }

        public void setItem(int index, string label, string status, string button, string icon = "")
        {
            onConsole?.Invoke($"{Id}<{Type}> setItem: index={index}, label={label}, status={status}, button={button}");

            // Checked against Maximum, not Count, so slots can be filled before they are shown.
            if ((index < 0) || (index >= Maximum))
                return;

            Buttons[index].setStatus(label, status, icon, button);
        }

        public override void initializeUI()
        {
            onConsole?.Invoke($"{Id}<{Type}> initializing UI.");

            foreach (var item in Buttons)
                item.initializeUI();
        }

        #endregion

        #region Object Members

        /// <summary>
        /// Number of slots currently rendered, always between 0 and _maximum.
        /// </summary>
        private Int32 _count;
        private Int32 _maximum;
        private List<CPLLCSDKExtensionUIStatusButton> _buttons = new List<CPLLCSDKExtensionUIStatusButton>();

        #endregion
    }
}
