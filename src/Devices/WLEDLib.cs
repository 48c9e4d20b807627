/*
 * Keeps one networked light controller in step with its host and port. An HTTP client polls and
 * posts JSON, and an optional persistent socket pushes state. Every reply or pushed message goes
 * through Process, which checks the reported MAC against the stored one, refreshes identity, and
 * feeds the state part to a WLEDLight. It also reloads presets when their revision changes and
 * reports online and device changes to the owner. WLEDLight turns base-class light commands into
 * JSON state objects sent through the controller's Send, and maps replies back to on/off, level,
 * colour, temperature, effect and preset. deviceLock guards the light and the preset and
 * mapped-device lists, httpLock serializes use of the HTTP client, and owner callbacks run after
 * deviceLock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SOLNOTEC.BaseClass;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SOLNOTEC.Devices
{
    /// <summary>
    /// One instance per controller address; the owner may merge instances that turn out to share a
    /// MAC (see Process).
    /// </summary>
    public class WLEDController : IDisposable
    {
        #region Private storage
        /// <summary>
        /// Must be set before Connect, which reads Owner.onException; also receives
        /// mergeController, addDevices and updateDevice calls.
        /// </summary>
        private CPLLCWLED owner;
        /// <summary>
        /// Normalized through NormalizeMAC and empty until known; once set, a different MAC
        /// reported at the same address marks the controller offline rather than replacing it.
        /// </summary>
        private string mac          = string.Empty;
        private string address      = string.Empty;
        private int    port;
        private string name         = string.Empty;
        private string firmware     = string.Empty;
        private string architecture = string.Empty;
        private WLEDLight light;
        private bool   online;
        private bool   socketCapable;
        /// <summary>
        /// Set to -1 after an address change or a failed Send, the two cases where the last known
        /// state may be stale.
        /// </summary>
        internal int pollTick;
        private Action<string> console;
        private readonly object deviceLock = new object();
        /// <summary>
        /// Guarded by deviceLock; entries are never removed, only marked unsaved and unavailable,
        /// so mapped preset devices stay valid.
        /// </summary>
        private readonly List<WLEDPreset> presets = new List<WLEDPreset>();
        /// <summary>
        /// Devices already handed out by GetNewDevices; NotifyChanged reports only these, so
        /// changes to devices not yet mapped are silent.
        /// </summary>
        private readonly List<SOLNOTECBaseDevice> mappedDevices = new List<SOLNOTECBaseDevice>();
        private SOLNOTEC.Support.SOLNOTECHttp http;
        private SOLNOTEC.Support.CPLLCWS socket;
        /// <summary>
        /// Starts at -1 so the first reported revision other than -1 triggers a preset load;
        /// updated only after LoadPresets succeeds.
        /// </summary>
        private long knownPresetsRevision = -1;
        /// <summary>
        /// Heartbeat flags shared between Ping and the socket callbacks: a ping still pending with
        /// no message received since it was sent means the link is dead.
        /// </summary>
        private volatile bool pingPending;
        private volatile bool messageReceived;
        private volatile bool disposed;
        /// <summary>
        /// Held for each whole request and around client replacement, so Connect or Dispose never
        /// swaps the client out from under a running Request.
        /// </summary>
        private readonly object httpLock = new object();
        #endregion

        #region Constructors
        /// <summary>
        /// The name starts as a prefix plus the IP and is replaced once Process reads identity
        /// information.
        /// </summary>
        internal WLEDController(CPLLCWLED owner, string macAddress, string ipAddress, int jsonPort)
        {
            this.SetOwner(owner);
            this.SetMAC(NormalizeMAC(macAddress));
            this.SetAddress(ipAddress);
            this.SetPort(jsonPort);
            this.SetName(ap.la(-1209911755) + ipAddress);
            this.Connect();
        }
        #endregion

        #region Public properties
        public CPLLCWLED Owner => this.owner;
        private void SetOwner(CPLLCWLED a) { this.owner = a; }

        public string MAC => this.mac;
        private void SetMAC(string a) { this.mac = a; }

        public string Address => this.address;
        private void SetAddress(string a) { this.address = a; }

        public int Port => this.port;
        private void SetPort(int a) { this.port = a; }

        public string Name => this.name;
        private void SetName(string a) { this.name = a; }

        public string Firmware => this.firmware;
        private void SetFirmware(string a) { this.firmware = a; }

        public string Architecture => this.architecture;
        private void SetArchitecture(string a) { this.architecture = a; }

        public WLEDLight Light => this.light;
        private void SetLight(WLEDLight a) { this.light = a; }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can iterate while LoadPresets adds
        /// entries.
        /// </summary>
        public List<WLEDPreset> Presets { get { lock (this.deviceLock) { return this.presets.ToList(); } } }

        public bool isOnline => this.online;
        private void SetIsOnline(bool a) { this.online = a; }

        public bool hasSocket => this.socketCapable;
        private void SetHasSocket(bool a) { this.socketCapable = a; }

        /// <summary>
        /// Differs from hasSocket: that says the device supports a socket, this says one is
        /// connected now.
        /// </summary>
        public bool isListening => this.socket is SOLNOTEC.Support.CPLLCWS c && c.Connected;

        public override string ToString()
        {
            return string.Format(ap.la(-1209911767), this.MAC, this.Address, this.Port, this.Name, this.Firmware, this.isOnline ? ap.la(-1209910812) : ap.la(-1209910798), this.isListening ? ap.la(-1209910907) : ap.la(-1209910887));
        }
        #endregion

        #region IDisposable members
        /// <summary>
        /// disposed is set before teardown so Connect, Process and Listen bail out. The socket is
        /// dropped outside httpLock and the HTTP client inside it, so an in-flight Request finishes
        /// first.
        /// </summary>
        public void Dispose()
        {
            console?.Invoke(ap.la(-1209910859) + this.Address);
            this.disposed = true;
            this.socket?.Dispose();
            this.socket = null;
            lock (this.httpLock)
            {
                this.http?.Dispose();
                this.http = null;
            }
        }
        #endregion

        #region Internal configuration
        /// <summary>
        /// Pushes the callback into the children that already exist; a light or preset created
        /// later picks up this.console when it is constructed.
        /// </summary>
        internal void SetConsole(Action<string> onconsole)
        {
            this.console = onconsole;
            if (this.http is SOLNOTEC.Support.SOLNOTECHttp h) h.onConsole = onconsole;
            if (this.socket is SOLNOTEC.Support.CPLLCWS w) w.onConsole = onconsole;
            if (this.Light is WLEDLight l) l.onConsole = onconsole;
            foreach (WLEDPreset preset in this.Presets) preset.onConsole = onconsole;
        }
        /// <summary>
        /// Drops the socket so Listen opens a fresh one against the current address. The client is
        /// replaced under httpLock so no Request uses a half-built client.
        /// </summary>
        private void Connect()
        {
            this.console?.Invoke(string.Format(ap.la(-1209910953), this.Address, this.Port));
            if (this.disposed) return;
            this.socket?.Dispose();
            this.socket = null;
            lock (this.httpLock)
            {
                this.http?.Dispose();
                this.http = new SOLNOTEC.Support.SOLNOTECHttp(false, true) { onConsole = this.console, onException = this.Owner.onException };
                this.http.Link(string.Format(ap.la(-1209910928), this.Address, this.Port), 5, ap.la(-1209911014));
            }
        }

        /// <summary>
        /// A MAC is adopted only when none is known yet. Same host and port returns early without
        /// reconnecting. Otherwise the client is re-linked, the light and presets get the new
        /// address, and pollTick marks the state as stale.
        /// </summary>
        internal void UpdateAddress(string macAddress, string ipAddress, int jsonPort)
        {
            this.console?.Invoke(string.Format(ap.la(-1209911035), macAddress, ipAddress, jsonPort));
            if (this.MAC == string.Empty && !string.IsNullOrEmpty(macAddress)) this.SetMAC(WLEDController.NormalizeMAC(macAddress));
            if (this.MatchesHostPort(ipAddress, jsonPort)) return;
            this.SetAddress(ipAddress);
            this.SetPort(jsonPort);
            this.Connect();
            if (this.Light is WLEDLight l) l.Address = ipAddress;
            foreach (WLEDPreset preset in this.Presets) preset.Address = ipAddress;
            this.pollTick = -1;
        }
        /// <summary>
        /// Reads the MAC seed, the mac value, from the mDNS TXT strings joined by '&amp;', e.g.
        /// "txtvers=1&amp;mac=aabbccddeeff". Empty when there is none.
        /// </summary>
        internal static string parseQueryString(string query)
        {
            // A null query gives an empty result. Only the first '=' splits a pair, so values may
            // contain '='. The key compares case-insensitively and the first matching pair wins,
            // e.g. "a=1&MAC=aa%3Abb" gives "aa:bb" after unescaping.
            foreach (var pair in (query ?? string.Empty).Split('&'))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                if (parts.Length == 2 && parts[0].Trim().Equals("mac", StringComparison.OrdinalIgnoreCase)) return Uri.UnescapeDataString(parts[1].Trim());
            }
            return string.Empty;
        }
        internal bool MatchesHostPort(string ipAddress, int jsonPort)
        {
            return ipAddress == this.Address && jsonPort == this.Port;
        }
        /// <summary>
        /// True when the seed is this controller's MAC. An empty seed claims nothing.
        /// </summary>
        internal bool claimSeed(string macAddress)
        {
            // Both sides go through NormalizeMAC, so a seed written with different case or removed
            // characters still matches.
            var seed = WLEDController.NormalizeMAC(macAddress);
            return seed != string.Empty && seed == this.MAC;
        }
        /// <summary>
        /// The HTTP refresh of identity, state and presets.
        /// </summary>
        internal void updateInfo()
        {
            this.Poll();
        }
        /// <summary>
        /// Keeps the live socket: opens it when it can, then pings it so a dead link is closed.
        /// </summary>
        internal void updateState()
        {
            this.Listen();
            this.Ping();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Null becomes empty; two fixed substrings are removed, then the result is trimmed and
        /// lower-cased, so every stored and compared MAC has one form.
        /// </summary>
        internal static string NormalizeMAC(string m)
        {
            return (m ?? string.Empty).Replace(ap.la(-1209911078), string.Empty).Replace(ap.la(-1209913212), string.Empty).Trim().ToLowerInvariant();
        }
        /// <summary>
        /// A null body means GET, anything else a POST of that body. status is 0 when the client
        /// exists but got no answer, or when there is no client. The response text is returned only
        /// when the call Succeeded, so on an HTTP error the caller gets null but still sees the
        /// status code.
        /// </summary>
        private string Request(string source, string url, string body, out int status)
        {
            this.console?.Invoke(ap.la(-1209911086) + source + ap.la(-1209913151) + this.Address + ap.la(-1209913151) + url);
            lock (this.httpLock)
            {
                if (this.http is SOLNOTEC.Support.SOLNOTECHttp h)
                {
                    var response = body == null ? h.getString(url, 1) : h.postString(url, body, null, ap.la(-1209911014));
                    status = h.Answered ? h.Status : 0;
                    if (status != 0) console?.Invoke(string.Format(ap.la(-1209911052), source, this.Address, status));
                    else console?.Invoke(ap.la(-1209911150) + source + ap.la(-1209913151) + this.Address + ap.la(-1209911108) + h.NoAnswerReason);
                    return h.Succeeded ? response : null;
                }
                status = 0;
                return null;
            }
        }

        /// <summary>
        /// Only "no answer" (status 0) marks the controller offline; an answered but empty reply
        /// returns false without changing online state. Parse errors reach Owner.onException and
        /// also return false.
        /// </summary>
        internal bool Poll()
        {
            this.console?.Invoke(ap.la(-1209911115) + this.Address);
            try
            {
                var response = this.Request(ap.la(-1209911209), ap.la(-1209911223), null, out int status);
                if (status == 0) { this.UpdateOnline(false); return false; }
                if (string.IsNullOrWhiteSpace(response)) return false;
                return this.Process(JObject.Parse(response), true);
            }
            catch (Exception e) { this.Owner.onException?.Invoke(ap.la(-1209911115) + this.Address, e); }
            return false;
        }

        internal bool Send(JObject command)
        {
            this.console?.Invoke(ap.la(-1209911173) + this.Address);
            try
            {
                command[ap.la(-1209911266)] = true;
                var response = this.Request(ap.la(-1209911274), ap.la(-1209911283), command.ToString(Formatting.None), out int status);
                // An HTTP error status does not mark the controller offline; only a missing answer
                // does.
                if (status == 0) this.UpdateOnline(false);
                if (!string.IsNullOrWhiteSpace(response) && this.Process(JObject.Parse(response), false)) return true;
            }
            catch (Exception e) { this.Owner.onException?.Invoke(ap.la(-1209911173) + this.Address, e); }
            // Any failure clears the light's last applied state, so the next reply is applied in
            // full, and flags a refresh through pollTick.
            this.Light?.ResetState();
            this.pollTick = -1;
            return false;
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Shared by poll replies, send replies and pushed socket messages; refreshPresets is true
        /// only for polls.
        /// </summary>
        private bool Process(JObject message, bool refreshPresets)
        {
            this.console?.Invoke(ap.la(-1209911238) + this.Address);
            if (this.disposed) return false;
            var information = message[ap.la(-1209910306)] as JObject;
            // The state part is either its own sub-object, or the whole message when it carries
            // the on/off or level key that agp reads.
            var information2 = message[ap.la(-1209910315)] as JObject ?? (message[ap.la(-1209913342)] != null || message[ap.la(-1209910327)] != null ? message : null);
            var changed = false;
            var hasPresets = false;
            long? presetsRevision = null;
            var macAddress = WLEDController.NormalizeMAC(information?.Value<string>(ap.la(-1209911614)));
            // The first MAC learned may belong to another controller the owner already knows; if
            // the owner merges, this instance stops here and processes nothing.
            if (macAddress != string.Empty && this.MAC == string.Empty && this.Owner.mergeController(this, macAddress)) return false;
            // A different device now answers at this address: go offline and ignore its data
            // instead of taking its identity.
            if (macAddress != string.Empty && this.MAC != string.Empty && macAddress != this.MAC)
            {
                this.console?.Invoke(ap.la(-1209911150) + this.Address + ap.la(-1209910273) + macAddress + ap.la(-1209910295) + this.MAC + ap.la(-1209910376));
                this.UpdateOnline(false);
                return false;
            }
            lock (this.deviceLock)
            {
                if (information is JObject)
                {
                    if (macAddress != string.Empty) this.SetMAC(macAddress);
                    var name = ((string)information.Value<string>(ap.la(-1209910384)) ?? string.Empty).Trim();
                    // An empty name, or one equal to the fixed default also used as Manufacturer,
                    // becomes the prefix plus the last four MAC characters upper-cased. For
                    // example, mac "aabbccddeeff" gives prefix + "EEFF"; with a MAC shorter than
                    // four characters the address is used.
                    this.SetName(name == string.Empty || name == ap.la(-1209910393) ? ap.la(-1209911755) + (this.MAC.Length >= 4 ? this.MAC.Substring(this.MAC.Length - 4).ToUpperInvariant() : this.Address) : name);
                    this.SetFirmware((string)information.Value<string>(ap.la(-1209910342)) ?? this.Firmware);
                    this.SetArchitecture((string)information.Value<string>(ap.la(-1209910352)) ?? this.Architecture);
                    // A missing field counts as -1, so socket support is claimed only when the
                    // device reports a value of 0 or more.
                    this.SetHasSocket(((long?)information[ap.la(-1209910361)] ?? -1L) >= 0L);
                    presetsRevision = (long?)(information[ap.la(-1209910436)] as JObject)?[ap.la(-1209910443)];
                    // With no revision reported, presets reload only on polls; with one, only when
                    // it differs from the last revision loaded successfully.
                    hasPresets = (presetsRevision == null) ? refreshPresets : (presetsRevision != this.knownPresetsRevision);
                }
                // The light is created once, and only when identity information is present and a
                // MAC is known, because the light's ID is the MAC.
                var createLight = this.Light == null && information is JObject && this.MAC != string.Empty;
                if (createLight) this.SetLight(new WLEDLight(this, information) { onConsole = this.console, onException = this.Owner.onException });
                if (this.Light is WLEDLight l)
                {
                    var mirror = l.ToString();
                    if (information is JObject) l.Name = this.Name;
                    l.agp(information2);
                    // Change is detected by comparing ToString before and after agp; a light
                    // created in this call is never reported as changed.
                    changed = !createLight && l.ToString() != mirror;
                }
            }
            this.UpdateOnline(true);
            if (hasPresets)
            {
                // The revision is stored only after a successful load, so a failed load is retried
                // on the next message; addDevices is called either way.
                if (this.LoadPresets() && presetsRevision is long revision) this.knownPresetsRevision = (long)revision;
                this.Owner.addDevices(this);
            }
            if (changed) this.NotifyChanged(this.Light);
            // True when the message carried a state part, whether or not anything changed.
            return information2 is null == false;
        }

        /// <summary>
        /// Returns true when the preset list was read and merged, or when the device answers 404
        /// (nothing to load). Without a MAC nothing is loaded.
        /// </summary>
        private bool LoadPresets()
        {
            this.console?.Invoke(ap.la(-1209910453) + this.Address);
            try
            {
                var response = this.Request(ap.la(-1209910423), ap.la(-1209910501), null, out int status);
                if (status == 404) return true;
                if (string.IsNullOrWhiteSpace(response) || this.MAC == string.Empty) return false;
                var mapped = new Dictionary<int, string>();
                foreach (var property in JObject.Parse(response).Properties())
                {
                    var information = property.Value as JObject;
                    // Only integer keys of 1 or more whose value is a non-empty object count as
                    // presets; key "0", non-numeric keys and empty objects are skipped.
                    if (int.TryParse(property.Name, out int key) && key >= 1 && information is JObject && information.HasValues)
                    {
                        var name = (information.Value<string>(ap.la(-1209910522)) ?? string.Empty).Trim();
                        // An empty name becomes a formatted default containing the preset number.
                        mapped[key] = name == string.Empty ? string.Format(ap.la(-1209910466), key) : name;
                    }
                }
                var changes = new List<WLEDPreset>();
                lock (this.deviceLock)
                {
                    // New numbers become new preset devices; existing ones are updated below and
                    // never removed.
                    foreach (var update in mapped.Where(this.IsNewPreset))
                        this.presets.Add(new WLEDPreset(this, update.Key, update.Value) { onConsole = this.console, onException = this.Owner.onException });
                    foreach (var preset in this.presets)
                    {
                        var found = mapped.TryGetValue(preset.Preset, out string title);
                        var changed = found && preset.Title != title;
                        // Untouched unless its title changed or its saved flag differs from
                        // whether it was found. Example: preset 3 was saved and is now missing, so
                        // found is false and it is marked unavailable and notified.
                        if (preset.isSaved == found && !changed) continue;
                        if (changed) preset.aha(title);
                        preset.agz(found);
                        preset.isAvailable = found && this.isOnline;
                        changes.Add(preset);
                    }
                }
                // Notifications go out after deviceLock is released, because they call back into
                // the owner.
                foreach (var preset in changes) this.NotifyChanged(preset);
                return true;
            }
            catch (Exception e)
            {
                this.Owner.onException?.Invoke(ap.la(-1209910453) + this.Address, e);
            }
            return false;
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Each device is returned once: whatever is returned is recorded as mapped in the same
        /// locked step.
        /// </summary>
        internal List<SOLNOTECBaseDevice> GetNewDevices()
        {
            this.console?.Invoke(ap.la(-1209910481) + this.Address);
            var result = new List<SOLNOTECBaseDevice>();
            lock (this.deviceLock)
            {
                if (this.Light is WLEDLight l && !this.mappedDevices.Contains(l)) result.Add(l);
                result.AddRange(this.presets.Where(this.IsUnmapped));
                this.mappedDevices.AddRange(result);
            }
            return result;
        }
        /// <summary>
        /// Devices never returned by GetNewDevices are not reported to the owner.
        /// </summary>
        private void NotifyChanged(SOLNOTECBaseDevice device)
        {
            this.console?.Invoke(string.Format(ap.la(-1209910579), device));
            bool mapped;
            lock (this.deviceLock) mapped = this.mappedDevices.Contains(device);
            if (mapped) this.Owner.updateDevice(device);
        }
        /// <summary>
        /// No-op when the state is unchanged. Presets become available only if both online and
        /// saved. Going offline also closes the socket, and notifications run after the lock is
        /// released.
        /// </summary>
        private void UpdateOnline(bool state)
        {
            this.console?.Invoke(string.Format(ap.la(-1209910550), this.Address, state));
            List<SOLNOTECBaseDevice> devices;
            lock (this.deviceLock)
            {
                if (this.isOnline == state) return;
                this.SetIsOnline(state);
                devices = new List<SOLNOTECBaseDevice>();
                if (this.Light is WLEDLight l) { l.isAvailable = state; devices.Add(l); }
                foreach (WLEDPreset preset in this.presets) { preset.isAvailable = state && preset.isSaved; devices.Add(preset); }
            }
            this.console?.Invoke(ap.la(-1209911150) + this.Address + ap.la(-1209913151) + (state ? ap.la(-1209910812) : ap.la(-1209910798)));
            if (!state) this.socket?.Close(false);
            foreach (var device in devices) this.NotifyChanged(device);
        }
        /// <summary>
        /// Works only while online and when the device reported socket support. A failed Link
        /// discards the socket so the next call retries from scratch; a linked but disconnected
        /// socket is reopened.
        /// </summary>
        internal void Listen()
        {
            this.console?.Invoke(ap.la(-1209910650) + this.Address);
            if (this.disposed || !this.isOnline || !this.hasSocket) return;
            try
            {
                if (this.socket is null)
                {
                    this.socket = new SOLNOTEC.Support.CPLLCWS { onConsole = this.console, onException = this.Owner.onException, onOpened = this.OnSocketOpened, onClosed = this.OnSocketClosed, onMessageReceived = this.OnSocketMessage };
                    if (!this.socket.Link(string.Format(ap.la(-1209910613), this.Address, this.Port))) { this.socket.Dispose(); this.socket = null; return; }
                }
                if (!this.socket.Connected) this.socket.Open();
            }
            catch (Exception e) { this.Owner.onException?.Invoke(ap.la(-1209910650) + this.Address, e); }
        }
        /// <summary>
        /// Any message counts as a reply. Example: call one sends a ping; if nothing arrives before
        /// call two, call two closes the link. Returns true only when a ping was sent.
        /// </summary>
        internal bool Ping()
        {
            this.console?.Invoke(ap.la(-1209910699) + this.Address);
            if (!(this.socket is SOLNOTEC.Support.CPLLCWS w) || !w.Connected) return false;
            if (this.pingPending && !this.messageReceived) { this.console?.Invoke(ap.la(-1209911150) + this.Address + ap.la(-1209910663)); w.Close(false); return false; }
            this.messageReceived = false;
            this.pingPending = true;
            w.Send(ap.la(-1209910769));
            return true;
        }
        /// <summary>
        /// Clearing both flags on open keeps the first Ping after a reconnect from closing the new
        /// link.
        /// </summary>
        private void OnSocketOpened()
        {
            this.console?.Invoke(ap.la(-1209910777) + this.Address);
            this.pingPending = false;
            this.messageReceived = false;
        }
        /// <summary>
        /// Only the pending flag is cleared; OnSocketOpened resets the rest on the next connect.
        /// </summary>
        private void OnSocketClosed()
        {
            this.console?.Invoke(ap.la(-1209910744) + this.Address);
            this.pingPending = false;
        }

        private void OnSocketMessage(string dataReceived)
        {
            this.console?.Invoke(ap.la(-1209909811) + this.Address + ap.la(-1209909780) + dataReceived + ap.la(-1209910376));
            // Set before any parsing, so even a message that is not processed keeps the link alive
            // for Ping.
            this.messageReceived = true;
            try
            {
                dataReceived = (dataReceived ?? string.Empty).Trim();
                // Only text starting with the fixed prefix is parsed; presets reload from pushes
                // only when their revision changes.
                if (!dataReceived.StartsWith(ap.la(-1209909787))) return;
                this.Process(JObject.Parse(dataReceived), false);
            }
            catch (Exception e) { this.Owner.onException?.Invoke(ap.la(-1209909811) + this.Address, e); }
        }

        internal bool RecallPreset(int index)
        {
            this.console?.Invoke(string.Format(ap.la(-1209909859), this.Address, index));
            // Uses the same key agp reads back into Preset.
            return this.Send(new JObject { [ap.la(-1209909831)] = index });
        }

        /// <summary>
        /// A linear scan over presets; called from LoadPresets while deviceLock is held.
        /// </summary>
        private bool IsNewPreset(KeyValuePair<int, string> update)
        {
            return this.presets.All(p => p.Preset != update.Key);
        }
        private bool IsUnmapped(WLEDPreset preset)
        {
            return !this.mappedDevices.Contains(preset);
        }
        #endregion
    }




    /// <summary>
    /// Translates the base-class light model (I, H, S, T, R, G, B, Mode) into JSON state for one
    /// segment and applies replies back through agp.
    /// </summary>
    public class WLEDLight : SOLNOTECLightDevice
    {
        /// <summary>
        /// Range the base class sees as T; ToKelvin and FromKelvin map it to and from the device's
        /// 0–255 value.
        /// </summary>
        public const int kelvinMin = 2000;
        public const int kelvinMax = 6535;
        /// <summary>
        /// Capability bits combined in lightCaps; constructor falls back to lcRGB when none are
        /// reported.
        /// </summary>
        public const int lcRGB     = 0x01;
        public const int lcWhite   = 0x02;
        public const int lcCCT     = 0x04;

        #region Private storage
        private WLEDController controller;
        private int lightCaps;
        private int segment = 0;
        /// <summary>
        /// -1 until a state reports a preset.
        /// </summary>
        private int preset = -1;
        private int effect = 0;
        /// <summary>
        /// Last non-zero level on a 0–1 scale; kept while off so setOn can restore it.
        /// </summary>
        private double level = 1.0;
        /// <summary>
        /// Compact text of the last state applied by agp, used to skip identical states.
        /// </summary>
        private string lastState = string.Empty;
        #endregion

        #region Constructors
        /// <summary>
        /// Capabilities come from a numeric field of the segment information when present (5 gives
        /// RGB plus CCT). Otherwise a true boolean field gives RGB plus white (3), and in every
        /// other case RGB alone. The intensity scale is 0–255 and transitions use 100 ms units.
        /// </summary>
        internal WLEDLight(WLEDController controller, JObject information)
        {
            this.SetController(controller);
            this.ID = controller.MAC;
            this.MAC = controller.MAC;
            this.Name = controller.Name;
            this.Address = controller.Address;
            this.Manufacturer = ap.la(-1209910393);
            this.Model = controller.Architecture == string.Empty ? ap.la(-1209909849) : controller.Architecture;
            this.FirmwareVersion = controller.Firmware;
            this.IScale.deviceMin = 0.0;
            this.IScale.deviceMax = 255.0;
            this.TTunitMs = 100L;
            var segmentState = information?[ap.la(-1209909932)] as JObject;
            this.SetLightCaps((long?)segmentState?[ap.la(-1209909941)] is long v ? (int)v : (bool?)segmentState?[ap.la(-1209909952)] == true ? lcRGB | lcWhite : lcRGB);
            if (this.LightCaps == 0) this.SetLightCaps(lcRGB);
            this.isDimmable = true;
            this.isColor = this.hasRGB;
            this.isCCT = this.hasCCT;
            this.cct = new SOLNOTECRange { min = kelvinMin, max = kelvinMax };
            this.T = 4000;
            // Lights without RGB start in temperature mode.
            this.Mode = this.hasRGB ? SOLNOTECLightMode.hsv : SOLNOTECLightMode.cct;
            this.isAvailable = true;
            this.isInitialized = true;
        }
        #endregion

        #region Public properties
        public WLEDController Controller => this.controller;
        private void SetController(WLEDController controller) { this.controller = controller; }

        public int LightCaps => this.lightCaps;
        private void SetLightCaps(int value) { this.lightCaps = value; }

        public int Segment => this.segment;
        private void SetSegment(int value) { this.segment = value; }

        public int Preset => this.preset;
        private void SetPreset(int value) { this.preset = value; }

        public int Effect => this.effect;
        private void SetEffect(int value) { this.effect = value; }

        public bool hasRGB => (this.LightCaps & lcRGB) != 0;
        public bool hasWhite => (this.LightCaps & lcWhite) != 0;
        public bool hasCCT => (this.LightCaps & lcCCT) != 0;

        public override string ToString()
        {
            return string.Format(ap.la(-1209909897), this.ID, this.Name, this.Address, this.isAvailable ? String.Empty : ap.la(-1209910051), this.isOn ? ap.la(-1209910080) : ap.la(-1209910070), this.level, this.Mode, this.H, this.S, this.T, this.Effect, this.Preset);
        }
        #endregion

        #region Internal configuration
        internal void ResetState()
        {
            this.onConsole?.Invoke(ap.la(-1209910192) + this.ID);
            this.lastState = string.Empty;
        }
        /// <summary>
        /// Applies a state object: on/off, level, preset, and the first segment's id, effect,
        /// temperature and colour. A state equal to the last one applied is skipped; ResetState
        /// clears it, so the next state is applied in full.
        /// </summary>
        internal void agp(JObject state)
        {
            if (state is null) return;
            var text = state.ToString(Formatting.None);
            if (text == this.lastState) return;
            this.lastState = text;
            if ((bool?)state[ap.la(-1209913342)] is bool on) this.isOn = on;
            // The level is clamped to 0–255 and scaled to 0–1: a value of 128 gives 128/255, about
            // 0.502.
            if ((long?)state[ap.la(-1209910327)] is long bri) this.level = (Math.Max(0L, Math.Min(255L, bri)) - this.IScale.deviceMin) / (this.IScale.deviceMax - this.IScale.deviceMin);
            if ((int?)state[ap.la(-1209909831)] is int preset) this.SetPreset(preset);
            if ((state[ap.la(-1209910125)] as JArray)?.FirstOrDefault() is JObject segment)
            {
                // Only the first segment is read; missing fields keep their previous values.
                this.SetSegment((int?)segment[ap.la(-1209909842)] ?? this.Segment);
                this.SetEffect((int?)segment[ap.la(-1209910097)] ?? this.Effect);
                if ((long?)segment[ap.la(-1209910182)] is long kelvin) this.T = WLEDLight.ToKelvin(kelvin);
                if (this.hasRGB && (segment[ap.la(-1209910108)] as JArray)?.FirstOrDefault() is JArray colour)
                {
                    this.R = WLEDLight.ReadComponent(colour, 0);
                    this.G = WLEDLight.ReadComponent(colour, 1);
                    this.B = WLEDLight.ReadComponent(colour, 2);
                    this.W = WLEDLight.ReadComponent(colour, 3);
                    RGBtoHSV(this);
                    // Plain white on a light with CCT is temperature mode, as SendTemperature sends it.
                    this.Mode = this.hasCCT && this.R == this.G && this.G == this.B ? SOLNOTECLightMode.cct : SOLNOTECLightMode.hsv;
                }
            }
            this.I = this.isOn ? this.level : 0.0;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// A missing index or null array gives 0, and values are clamped to 0–255; e.g. index 3 of
        /// [255, 10, 0] gives 0.
        /// </summary>
        private static short ReadComponent(JArray component, int index)
        {
            if (component is null || component.Count <= index) return 0;
            return (short)Math.Max(0, Math.Min(255, (long?)component[index] ?? 0L));
        }
        /// <summary>
        /// Values of 1900 or more are taken as Kelvin and clamped to 2000–6535. Smaller ones are a
        /// 0–255 scale: 128 gives 2000 + 128 × 4535 / 255 ≈ 4276.
        /// </summary>
        private static int ToKelvin(long value)
        {
            if (value >= 1900L) return (int)Math.Max(kelvinMin, Math.Min(kelvinMax, value));
            return (int)Math.Round(kelvinMin + (Math.Max(0L, Math.Min(255L, value)) * (kelvinMax - kelvinMin) / 255.0));
        }
        /// <summary>
        /// Inverse of the 0–255 branch: 4000 K gives 2000 × 255 / 4535 ≈ 112, which ToKelvin maps
        /// back to about 3992, so round trips drift by a few Kelvin.
        /// </summary>
        private static int FromKelvin(double value)
        {
            return (int)Math.Round((Math.Max(kelvinMin, Math.Min(kelvinMax, value)) - kelvinMin) * 255.0 / (kelvinMax - kelvinMin));
        }
        #endregion

        #region Public commands
        public override void setOn()
        {
            this.onConsole?.Invoke(ap.la(-1209910152) + this.ID);
            this.isOn = true;
            this.I = this.level;
            this.Controller.Send(this.ApplyTransition(new JObject { [ap.la(-1209913342)] = true }));
        }

        public override void setOff()
        {
            this.onConsole?.Invoke(ap.la(-1209910173) + this.ID);
            this.isOn = false;
            this.I = 0.0;
            this.Controller.Send(this.ApplyTransition(new JObject { [ap.la(-1209913342)] = false }));
        }

        public void setToggle()
        {
            this.onConsole?.Invoke(ap.la(-1209910261) + this.ID);
            if (this.isOn) { this.setOff(); return; }
            this.setOn();
        }

        /// <summary>
        /// A value that scales to 0 or below turns the light off instead of sending a zero level.
        /// </summary>
        public override void setI()
        {
            this.onConsole?.Invoke(string.Format(ap.la(-1209910226), this.ID, this.I));
            if (this.IScale.toDevice(this.I) <= 0) { this.setOff(); return; }
            this.Controller.Send(this.ApplyTransition(this.ApplyLevel(new JObject())));
        }

        public override void setH() { this.onConsole?.Invoke(ap.la(-1209909293) + this.ID); this.SendColor(); }
        public override void setS() { this.onConsole?.Invoke(ap.la(-1209909251) + this.ID); this.SendColor(); }
        public override void setHSV() { this.onConsole?.Invoke(ap.la(-1209909273) + this.ID); this.SendColor(); }

        public override void setT() { this.onConsole?.Invoke(ap.la(-1209909361) + this.ID); this.SendTemperature(); }
        public override void setTV() { this.onConsole?.Invoke(ap.la(-1209909319) + this.ID); this.SendTemperature(); }

        public override void setRGB()
        {
            this.onConsole?.Invoke(string.Format(ap.la(-1209909344), this.ID, this.R, this.G, this.B));
            var i = this.I;
            RGBtoHSV(this);
            this.I = i;
            this.SendColor();
        }

        /// <summary>
        /// Without RGB only the level is sent. The colour is computed at full intensity (I = 1)
        /// because brightness goes in the separate level field; a white channel, if present, is
        /// sent as 0.
        /// </summary>
        private void SendColor()
        {
            this.onConsole?.Invoke(string.Format(ap.la(-1209909381), this.ID, this.H, this.S, this.I));
            if (!this.hasRGB) { this.Mode = SOLNOTECLightMode.cct; this.SendLevel(); return; }
            this.Mode = SOLNOTECLightMode.hsv;
            var i = this.I;
            this.I = 1.0;
            HSVtoRGB(this);
            this.I = i;
            this.W = 0;
            JArray rgb = !this.hasWhite ? new JArray { (int)this.R, (int)this.G, (int)this.B } : new JArray { (int)this.R, (int)this.G, (int)this.B, 0 };
            this.SendSegment(new JObject { [ap.la(-1209910108)] = new JArray { rgb } });
        }

        /// <summary>
        /// Without CCT only the level is sent. T is clamped to the cct range and sent as a 0–255
        /// value. Lights with RGB also get a white colour: full RGB, or only the white channel when
        /// one exists.
        /// </summary>
        private void SendTemperature()
        {
            this.onConsole?.Invoke(string.Format(ap.la(-1209909483), this.ID, this.T, this.I));
            if (!this.hasCCT) { this.Mode = SOLNOTECLightMode.hsv; this.SendLevel(); return; }
            var kelvin = (int)Math.Max(this.cct.min, Math.Min(this.cct.max, this.T));
            this.T = kelvin;
            var segment = new JObject { [ap.la(-1209910182)] = WLEDLight.FromKelvin((double)kelvin) };
            if (this.hasRGB) segment[ap.la(-1209910108)] = new JArray { !this.hasWhite ? new JArray { 255, 255, 255 } : new JArray { 0, 0, 0, 255 } };
            this.SendSegment(segment);
        }

        private void SendSegment(JObject segment)
        {
            this.onConsole?.Invoke(string.Format(ap.la(-1209909459), this.ID, this.I, this.isOn ? ap.la(-1209910080) : ap.la(-1209910070)));
            segment[ap.la(-1209909842)] = this.Segment;
            segment[ap.la(-1209910097)] = 0;
            this.SetEffect(0);
            var state = new JObject { [ap.la(-1209910125)] = new JArray { segment } };
            if (this.I > 0.0) this.ApplyLevel(state);
            this.I = this.isOn ? this.level : 0.0;
            this.Controller.Send(this.ApplyTransition(state));
        }

        private void SendLevel()
        {
            this.onConsole?.Invoke(string.Format(ap.la(-1209909558), this.ID, this.I));
            if (this.I > 0.0) { this.Controller.Send(this.ApplyTransition(this.ApplyLevel(new JObject()))); return; }
            this.I = this.isOn ? this.level : 0.0;
        }

        /// <summary>
        /// Sending any level also turns the light on. The value is kept at 1 or more, so a tiny
        /// non-zero level never arrives as 0.
        /// </summary>
        private JObject ApplyLevel(JObject state)
        {
            this.onConsole?.Invoke(string.Format(ap.la(-1209909528), this.ID, this.I));
            this.level = this.I;
            this.isOn = true;
            state[ap.la(-1209913342)] = true;
            state[ap.la(-1209910327)] = Math.Max(1L, Math.Min(255L, this.IScale.toDevice(this.level)));
            return state;
        }
        /// <summary>
        /// Transitions shorter than one 100 ms unit are left out of the command.
        /// </summary>
        private JObject ApplyTransition(JObject state)
        {
            this.onConsole?.Invoke(string.Format(ap.la(-1209909626), this.ID, this.TT));
            if (this.TT >= this.TTunitMs) state[ap.la(-1209909592)] = this.TTdevice;
            return state;
        }
        #endregion
    }
}
