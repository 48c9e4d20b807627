/*
 * Shows up to 50 intercom stations as a list of status buttons and turns presses into call, page
 * or monitor requests sent out through onCall, plus an optional dial request through onDial.
 * setStations filters the incoming stations, keeps every valid one for lookup by name but displays
 * only the first 50, and gives each displayed station an action mask that picks one of four action
 * selectors. Pressing a station button makes it the active station and opens its selector; the
 * selector button chosen is then mapped back to an action for that station. Named sequence actions
 * take a station name from the published stationNames list and resolve it with find. Link must run
 * before presses are handled, because it wires the status list and selectors back to this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.SDK.Extension
{
    using Crestron.DeviceDrivers.EntityModel;
    using Crestron.DeviceDrivers.EntityModel.Data;
    using SOLNOTEC.BaseClass;

    public class CPLLCSDKExtensionUIListStations : CPLLCSDKExtensionUIBase
    {
        #region Constants

        /// <summary>
        /// Number of station rows shown; it also offsets the selector ids so they start right after
        /// the status buttons, which use id through id + 49.
        /// </summary>
        public const int cLimit = 50;
        public const string caCall = "callStation";
        public const string caPage = "pageStation";
        public const string caMonitor = "monitorStation";
        public const string caDial = "dial";
        public const string prValues = "stationNames";

        #endregion

        #region Constructors

        public CPLLCSDKExtensionUIListStations(ICPLLCOwner owner, string type, int id)
        {
            this.onConstruct(owner, type, id);

            Prefix = "SOLNOTEC_WLED_Station";
            hasVisible = false;
            hasEnable = false;

            // Selector index doubles as an action mask: bit 1 adds Page and bit 2 adds Monitor, so
            // selector 0 offers Call only, 1 Call/Page, 2 Call/Monitor and 3 Call/Page/Monitor.
            for (int i = 0; i < cActionSelectors.Length; i++)
            {
                cActionSelectors[i] = new CPLLCSDKExtensionUIActionSelector(owner, type, id + cLimit + i, type);
                cActionSelectors[i].addChoice("Call");

                if ((i & 1) != 0)
                    cActionSelectors[i].addChoice("Page");

                if ((i & 2) != 0)
                    cActionSelectors[i].addChoice("Monitor");
            }

            // The status list is built with hasAction so its buttons can be pressed; its own ids
            // cover id through id + cLimit - 1.
            cStationStatus = new CPLLCSDKExtensionUIListStatusButton(owner, type, id, cLimit, true);

            foreach (var site in cStationStatus.Buttons)
            {
                site.hasSequence = false;
                site.hasEvent = false;
                site.Value.hasNavigation = true;
                // Every row opens the Call-only selector until setStations points each visible row
                // at the selector that matches its mask.
                site.Value.navigation = cActionSelectors[0].Show;
            }
        }

        #endregion

        #region Properties

        public Action<string, SOLNOTECIntercomAction> onCall;
        public Action<string> onDial;

        /// <summary>
        /// Read when masks are computed in setStations and when actions are rebuilt, so a change
        /// only shows up after the next setStations or refreshActions.
        /// </summary>
        public bool canMonitor { get => _canMonitor; set => _canMonitor = value; }
        public bool hasDial { get => _hasDial; set => _hasDial = value; }

        public int Count => cSites.Count;

        #endregion

        #region Event Callbacks

        public override void Dispose()
        {
            onConsole?.Invoke($"{Id}<{Type}> disposing.");

            cStationStatus?.Dispose();

            foreach (var selector in cActionSelectors)
                selector?.Dispose();
        }

        public override void Link(Boolean isTesting = false)
        {
            onConsole?.Invoke($"{Id}<{Type}> Linking (test={isTesting}).");

            base.Link(isTesting);

            cStationStatus.onConsole = this.onConsole;
            cStationStatus.onException = this.onException;
            cStationStatus.onButtonPressed = this.onStationButtonPressed;

            cStationStatus.Link(isTesting);

            for (int i = 0; i < cActionSelectors.Length; i++)
            { 
                // A copy of i is needed because a for-loop variable is shared by all lambdas;
                // without it every selector would report the final loop value as its mask.
                int index = i;

                cActionSelectors[i].onConsole = this.onConsole;
                cActionSelectors[i].onException = this.onException;
                cActionSelectors[i].onButtonPressed = (button) => { this.onCommandPressed(index, button); };

                cActionSelectors[i].Link(isTesting);
            }
        }

        #endregion

        #region Station

        public SOLNOTECIntercomStation find(string name)
        {
            onConsole?.Invoke($"{Id}<{Type}> find: {name}");

            // Blank or null names never match, so callers get null and no command is sent.
            if (string.IsNullOrWhiteSpace(name))
                return null;

            string key = name.Trim();

            // Display names are matched first, ignoring case, over every valid station including
            // those beyond the 50 shown; the id is only tried when no name matches.
            var station = cAllSites.FirstOrDefault(item => string.Equals(getName(item), key, StringComparison.OrdinalIgnoreCase));

            if (station != null)
                return station;

            return cAllSites.FirstOrDefault(item => string.Equals(item.id, key, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region Sites

        static private string getName(SOLNOTECIntercomStation item)
        {
            // Falls back to the id when the name is blank; setStations drops stations with a blank
            // id, so a stored station always has a non-blank display name.
            return !string.IsNullOrWhiteSpace(item.name) ? item.name.Trim() : item.id;
        }

        private int getActionMask(SOLNOTECIntercomStation item)
        {
            onConsole?.Invoke($"{Id}<{Type}> getActionMask: {item.id}");

            // Example: a station that can page and monitor gives 3 when canMonitor is true, but
            // only 1 when canMonitor is false, which keeps Monitor off its selector.
            return (item.canPage ? 1 : 0) | ((canMonitor && item.canMonitor) ? 2 : 0);
        }

        public bool setStations(IEnumerable<SOLNOTECIntercomStation> stations)
        {
            // Null stations and stations without an id are dropped; the original index is carried
            // so stations with equal sort keys keep their input order.
            var displaySites = (stations ?? Enumerable.Empty<SOLNOTECIntercomStation>())
                .Where(item => item != null && !string.IsNullOrWhiteSpace(item.id))
                .Select((site, index) => new { site, index })
                .OrderBy(item => string.IsNullOrWhiteSpace(getName(item.site)) ? 1 : 0)
                .ThenBy(item => item.index)
                .Select(item => item.site)
                .ToList();

            // Only the first cLimit stations get a row and a mask; the rest stay reachable by name
            // through cAllSites.
            var visibleSites = displaySites.Take(cLimit).ToList();
            var newMasks = visibleSites.Select(getActionMask).ToList();

            onConsole?.Invoke($"{Id}<{Type}> setStations: displayed={visibleSites.Count}, previous={cSites.Count}, total={displaySites.Count}");

            if (displaySites.Count > cLimit)
            {
                onConsole?.Invoke($"{Id}<{Type}> truncating station status display to {cLimit} of {displaySites.Count}.");
            }

            cAllSites = displaySites;

            // Both comparisons must run before cSites and cSiteMasks are replaced, since they
            // compare against the previous list.
            bool namesChanged = !visibleSites.Select(getName).SequenceEqual(cSites.Select(getName));
            // The count check catches a shorter list whose masks are a prefix of the old ones; for
            // example old masks [1,1] and new [1] differ in count.
            bool masksChanged = (visibleSites.Count != cSites.Count) || !newMasks.SequenceEqual(cSiteMasks);

            cSites = visibleSites;
            cSiteMasks = newMasks;
            cStationStatus.setCount(cSites.Count);

            for (int i = 0; i < cSites.Count; i++)
                cStationStatus.Buttons[i].Value.navigation = cActionSelectors[cSiteMasks[i]].Show;

            refreshDisplays();

            // The published name list is only rebuilt when visible names change, but the row texts
            // are refreshed every time.
            if (namesChanged)
                refreshStationNames();

            // True when the visible names, their count or any action mask changed.
            return masksChanged || namesChanged;
        }

        void refreshStationNames()
        {
            onConsole?.Invoke($"{Id}<{Type}> refreshStationNames: sites={cSites.Count}, testing={cIsTesting}");

            // Names come from the visible stations only and duplicates differing in case are
            // merged, keeping the first spelling.
            var names = cSites.Select(getName).Distinct(StringComparer.OrdinalIgnoreCase).Select(item => new DriverEntityAvailableValue() { Value = item }).ToList();

            removeProperty(prValues);

            addProperty<IEnumerable<DriverEntityAvailableValue>>(prValues).Value = names;
            
            // Once establishActions has run, the actions are re-added so their value lists follow
            // the new stationNames property.
            if(cIsTesting)
                refreshActions();
        }

        #endregion

        #region Event Callbacks

        public override void establishProperties()
        {
            onConsole?.Invoke($"{Id}<{Type}> establishing properties.");

            cStationStatus.establishProperties();

            foreach (var selector in cActionSelectors)
                selector.establishProperties();

            refreshStationNames();
        }

        public override void establishActions()
        {
            onConsole?.Invoke($"{Id}<{Type}> establishing actions: stations={Count}, monitor={canMonitor}, dial={hasDial}");

            cStationStatus.establishActions();

            foreach (var selector in cActionSelectors)
                selector.establishActions();

            // Marks that actions exist, so later name changes rebuild them in refreshStationNames.
            cIsTesting = true;

            refreshActions();
        }

        void refreshActions()
        {
            onConsole?.Invoke($"{Id}<{Type}> refreshing actions.");

            removeAction(caCall);
            removeAction(caPage);
            removeAction(caMonitor);
            removeAction(caDial);

            // Call and Page are always offered; Page for a station that cannot page is rejected
            // later in command.
            this.addSequenceAction<string>(caCall, "Call", "Station To Call", onCallPressed, null, null, prValues);
            this.addSequenceAction<string>(caPage, "Page", "Station To Page", onPagePressed, null, null, prValues);

            if (canMonitor)
                this.addSequenceAction<string>(caMonitor, "Monitor", "Station To Monitor", onMonitorPressed, null, null, prValues);

            if (hasDial)
                this.addSequenceAction<string>(caDial, "Dial", "Dialer Number", dial);
        }

        #endregion

        #region Action Callbacks 

        private void onStationButtonPressed(int index)
        {
            onConsole?.Invoke($"{Id}<{Type}> onStationButtonPressed: index={index}, active={isActive}");

            // Presses are ignored while inactive or for rows beyond the current station count.
            if (!isActive || index < 0 || index >= cSites.Count)
                return;

            cActiveStation = cSites[index];
            // The selector opened by this row's navigation is titled with the station name before
            // the user picks an action.
            cActionSelectors[cSiteMasks[index]].setTitle(getName(cActiveStation));
        }

        private void onCommandPressed(int mask, int button)
        {
            onConsole?.Invoke($"{Id}<{Type}> onCommandPressed: mask={mask}, button={button}, station={cActiveStation}");

            if (cActiveStation == null)
                return;

            // The list is built in the same order the constructor added choices, so the button
            // index maps to the action; with mask 2 the choices are Call, Monitor and button 1
            // means monitor.
            List<SOLNOTECIntercomAction> actions = new List<SOLNOTECIntercomAction>();

            actions.Add(SOLNOTECIntercomAction.call);

            if ((mask & 1) != 0)
                actions.Add(SOLNOTECIntercomAction.page);

            if ((mask & 2) != 0)
                actions.Add(SOLNOTECIntercomAction.monitor);

            // A button index outside the selector's choices does nothing.
            if (button >= 0 && button < actions.Count)
                command(cActiveStation, actions[button]);
        }

        private void onStationNamePressed(SOLNOTECIntercomAction action, string name)
        {
            onConsole?.Invoke($"{Id}<{Type}> onStationNamePressed: action={action}, name={name}");

            var site = find(name);

            if (site == null)
            {
                onConsole?.Invoke($"{Id}<{Type}> no site found: {name}");

                return;
            }

            command(site, action);
        }

        public void command(SOLNOTECIntercomStation station, SOLNOTECIntercomAction action)
        {
            onConsole?.Invoke($"{Id}<{Type}> command: station={station}, action={action}, active={isActive}");

            if (!isActive || station == null)
                return;

            // A call is always forwarded; page and monitor are checked against the station, and
            // monitor also against canMonitor, so named actions cannot bypass the masks.
            if ((action == SOLNOTECIntercomAction.page) && (!station.canPage))
            {
                onConsole?.Invoke($"{Id}<{Type}> site {getName(station)} does not support paging.");

                return;
            }

            if (action == SOLNOTECIntercomAction.monitor)
            {
                if (!canMonitor || !station.canMonitor)
                {
                    onConsole?.Invoke($"{Id}<{Type}> site {getName(station)} does not support monitoring.");

                    return;
                }
            }

            // Listeners receive the station id, not the display name.
            onCall?.Invoke(station.id, action);
        }

        public void dial(string number)
        {
            onConsole?.Invoke($"{Id}<{Type}> dial: number={number}, active={isActive}, enabled={hasDial}");

            // The number is trimmed and a null or blank number is dropped, as is any dial while
            // inactive or when dialing is off.
            string value = number?.Trim() ?? string.Empty;

            if (!isActive || !hasDial || (value.Length == 0))
            {
                return;
            }

            onDial?.Invoke(value);
        }

        private void onCallPressed(string name)
        {
            this.onStationNamePressed(SOLNOTECIntercomAction.call, name);
        }

        private void onPagePressed(string name)
        {
            this.onStationNamePressed(SOLNOTECIntercomAction.page, name);
        }

        private void onMonitorPressed(string name)
        {
            this.onStationNamePressed(SOLNOTECIntercomAction.monitor, name);
        }

        #endregion

        #region User-Interface Functions

        public override string createUI(int indent = 12)
        {
            onConsole?.Invoke($"{Id}<{Type}> creating UI: stations={Count}, indent={indent}");

            return cStationStatus.createUI(indent);
        }

        public string createAlerts(int indent = 6)
        {
            onConsole?.Invoke($"{Id}<{Type}> creating alerts: indent={indent}");

            string text = string.Empty;

            for (int i = 0; i < cActionSelectors.Length; i++)
            {
                // Only selectors used by at least one visible station are emitted; with masks
                // [0,2,2] the output holds selectors 0 and 2.
                if (cSiteMasks.Contains(i))
                    text += cActionSelectors[i].createUI(indent);
            }

            return text;
        }

        public override void initializeUI()
        {
            onConsole?.Invoke($"{Id}<{Type}> initializing UI.");

            cStationStatus.initializeUI();

            foreach (var selector in cActionSelectors)
                selector.initializeUI();

            refreshDisplays();
        }

        private void refreshDisplays()
        {
            onConsole?.Invoke($"{Id}<{Type}> refreshing displays.");

            for (int i = 0; i < cSites.Count; i++)
            {
                // Each row shows the display name, the group as status (empty when null) and the
                // fixed button text CALL.
                cStationStatus.setItem(i, getName(cSites[i]), cSites[i].group ?? string.Empty, "CALL");
            }
        }

        #endregion

        /// <summary>
        /// Visible stations, at most cLimit, in display order; row i of the status list shows
        /// cSites[i].
        /// </summary>
        private List<SOLNOTECIntercomStation> cSites = new List<SOLNOTECIntercomStation>();
        /// <summary>
        /// Every valid station from the last setStations, used by find so names beyond the visible
        /// limit still resolve.
        /// </summary>
        private List<SOLNOTECIntercomStation> cAllSites = new List<SOLNOTECIntercomStation>();
        /// <summary>
        /// Action mask per visible station, parallel to cSites.
        /// </summary>
        private List<int> cSiteMasks = new List<int>();
        /// <summary>
        /// Indexed by action mask, from 0 to 3.
        /// </summary>
        private CPLLCSDKExtensionUIActionSelector[] cActionSelectors = new CPLLCSDKExtensionUIActionSelector[4];
        private bool _canMonitor;
        private bool _hasDial;
        private CPLLCSDKExtensionUIListStatusButton cStationStatus;
        /// <summary>
        /// Station picked from the list; selector choices act on it and it stays set until another
        /// row is pressed.
        /// </summary>
        private SOLNOTECIntercomStation cActiveStation;
        /// <summary>
        /// Set by establishActions to show that the actions have been created and must be rebuilt
        /// when names change.
        /// </summary>
        private bool cIsTesting;
    }
}
