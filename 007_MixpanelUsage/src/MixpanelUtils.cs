using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using Mixpanel;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Net;
using DraveZo;
using System.Threading.Tasks;

namespace MixpanelUsage
{
    public class MixpanelUtils
    {

        public const string SPOTLIGHT_TOOL = "Spotlight";
        public const string SCREEN_SHADE_TOOL = "Screen Shade";
        public const string MAGNIFIER_TOOL = "Magnifier";
        public const string STAMP_TOOL = "Stamp";
        public const string INK_TO_TEXT_TOOL = "Ink To Text";
        public const string SCREEN_CAPTURE = "Screen Capture";

        private const string TOKEN = "YOUR_MIXPANEL_TOKEN";

        private const string CLIENT_ID_NAME = "Client Id"; // app generated client id. (unique to installation)
        private const string SMART_ACCOUNT_NAME = "SMART Account";
        private const string APPLICATION_ID_NAME = "Application Id";
        private const string APPLICATION_ID = "YOUR_APPLICATION_ID";
        private const string OS_NAME = "Operation System"; // Windows
        private const string TIME_NAME = "Time";
        private const string APP_VERSION_NAME = "App Version";

        private const string PARTICIPATE = "Participate";
        private const string CUST_EXP_KEY = "Software\\SMART Technologies\\Customer Experience";
        private const string CID_VALUE = "cid";

        /// <summary>
        /// Numeric value of the TLS 1.3 flag, cast directly so this compiles against .NET 4.5,
        /// whose enum has no named TLS 1.3 member.
        /// </summary>
        private const SecurityProtocolType TLS13 = (SecurityProtocolType)12288;

        private static MixpanelUtils _instance = null;
        public string DistinctId
        {
            get
            {
                return _distinctId;
            }
            set
            {
                // Null or empty falls back to the client ID, so the distinct ID is empty only if
                // the client ID is too.
                if (string.IsNullOrEmpty(value))
                {
                    _distinctId = _clientId;
                }
                else
                {
                    _distinctId = value;
                }
            }
        }   // the Id of the user making the request. (i.e,.  smart ID (or cliend ID if
        // no smart id))

        public string ClientId { get { return _clientId; } set {  _clientId = value; } }   // Unique per install
        public string UserId { get { return _userId; } set { _userId = value; } } // UserID
        public string OSVersion { get; set; }
        public string AppVersion { get; set; }

        private IDictionary<string, object> createSuperProperties()
        {
                IDictionary<string, object> dict = new Dictionary<string, object>();
                DistinctId = UserId;

                dict.Add("distinct_id", DistinctId);
                dict.Add("os", OSVersion);
                dict.Add(APP_VERSION_NAME, AppVersion);
                dict.Add(CLIENT_ID_NAME, ClientId);

                if (!string.IsNullOrEmpty(UserId))
                {
                    dict.Add(SMART_ACCOUNT_NAME, UserId);
                }
                dict.Add(APPLICATION_ID_NAME, APPLICATION_ID);
                dict.Add(TIME_NAME, System.DateTime.Now.ToString());
            return dict;
        }

        private string _distinctId;
        private string _clientId;
        private string _userId; // User ID

        private MixpanelUtils()
        {
            ClientId = GetCId();
            OSVersion = OSUtilities.GetWindowsVersionString();
            AppVersion = Utilities.GetSMARTInkVerson(); 
            MixpanelConfig.Global.IpAddressHandling = MixpanelIpAddressHandling.UseRequestIp;

            enableOnlyTls12_13();
        }

        public string GetCId()
        {
            string cid = string.Empty;
            RegistryKey key = null;

            try
            {
                //read cid from registry
                key = Registry.CurrentUser.OpenSubKey(CUST_EXP_KEY);
                // A stored cid is reused so the same installation reports the same client ID
                // across runs; a new GUID is written only when none exists.
                if (key != null && key.GetValue(CID_VALUE) != null)
                {
                    cid = (string)key.GetValue(CID_VALUE);
                }
                else
                {
                    cid = Guid.NewGuid().ToString();
                    if (key == null)
                    {
                        key = Registry.CurrentUser.CreateSubKey(CUST_EXP_KEY); //if the key doesn't exist then create it
                    }
                    else
                    {
                        // The first OpenSubKey call returned a read-only handle, so the key is
                        // reopened writable before SetValue.
                        key.Close();
                        key = Registry.CurrentUser.OpenSubKey(CUST_EXP_KEY, true); //open it with write permission
                    }
                    if (key != null)
                    {
                        key.SetValue(CID_VALUE, cid);
                    }
                }
            }
            catch (Exception e)
            {
                // On a registry failure the returned cid may be an unsaved GUID or empty, and a
                // new ID may be generated next run.
                Logger.LogException("SDSUtils:GetCid: can't write cid to registry ",e);
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }

            return cid;
        }

        /// <summary>
        /// The next GetInstance builds a fresh instance, re-reading the client ID and reapplying
        /// the TLS settings.
        /// </summary>
        public static void Reset()
        {
            _instance = null;
        }

        /// <summary>
        /// Lazy creation without locking; concurrent first calls may each construct an instance and
        /// each run the registry and TLS setup.
        /// </summary>
        public static MixpanelUtils GetInstance()
        {
            if (_instance == null)
            {
                _instance = new MixpanelUtils(); 
            }
            return _instance;
        }

        public async Task SendNoteCreateEvent()
        {
            if (IsUsageTrackingEnabled())
            {
                // A new client per event captures fresh super properties, including the current
                // Time value.
                var client = new MixpanelClient(TOKEN, null, createSuperProperties());
                await client.TrackAsync("Ink Create Note",null);
            }
        }

        public async Task SendNoteClosedEvent(int interval, bool noteCaptured)
        {
            if (IsUsageTrackingEnabled())
            {
                // The anonymous type's member names become the event's property names, e.g. time =
                // 30, captured = "Yes".
                var extraProps = new
                {
                    time = interval,
                    captured = noteCaptured ? "Yes" : "No"
                };

                var client = new MixpanelClient(TOKEN, null, createSuperProperties());
                await client.TrackAsync("Ink Close Note", extraProps);
            }
        }

        public async Task SendAcetateCreateEvent()
        {
            if (IsUsageTrackingEnabled())
            {
                var client = new MixpanelClient(TOKEN, null, createSuperProperties());
                await client.TrackAsync("Ink Create Acetate", null);
            }
        }

        public async Task SendAcetateClosedEvent(int interval, bool bCaptured)
        {
            if (IsUsageTrackingEnabled())
            {
                var extraProps = new
                {
                    time = interval,
                    captured = bCaptured ? "Yes" : "No"
                };

                var client = new MixpanelClient(TOKEN, null, createSuperProperties());
                await client.TrackAsync("Ink Close Acetate", extraProps);
            }
        }

        public async Task SendToolChangeEvent(string toolName)
        {
            if (IsUsageTrackingEnabled())
            {
                // Sent as a property named toolName; callers pass one of the tool name constants
                // above.
                var extraProps = new
                {
                    toolName
                };
                var client = new MixpanelClient(TOKEN, null, createSuperProperties());
                await client.TrackAsync("Ink Special Tool", extraProps);
            }

        }

        /// <summary>
        /// Returns 64 lowercase hex characters, two per byte of the 32-byte digest; a null rawData
        /// throws.
        /// </summary>
        public string EncodeSHA256(string rawData)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                // Convert the input string to a byte array and compute the hash. 
                byte[] data = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));

                // Create a new Stringbuilder to collect the bytes 
                // and create a string.
                StringBuilder sBuilder = new StringBuilder();

                // Loop through each byte of the hashed data  
                // and format each one as a hexadecimal string. 
                for (int i = 0; i < data.Length; i++)
                {
                    // "x2" zero-pads, so a byte of 10 becomes "0a" and every byte contributes
                    // exactly two characters.
                    sBuilder.Append(data[i].ToString("x2"));
                }

                // Return the hexadecimal string. 
                return sBuilder.ToString();
            }

        }

        /// <summary>
        /// Read on every send, so changing the registry setting takes effect without restarting; a
        /// missing key or value means disabled.
        /// </summary>
        public static bool IsUsageTrackingEnabled()
        {
            bool enabled = false;
            RegistryKey key = null;
            try
            {
                //read the client side option setting (enabled or disabled)
                key = Registry.CurrentUser.OpenSubKey(CUST_EXP_KEY);
                if (key != null && key.GetValue(PARTICIPATE) != null)
                {
                    // The cast assumes a DWORD; a value of another type throws and is caught
                    // below, leaving tracking disabled.
                    if ((int)key.GetValue(PARTICIPATE) == 1)
                    {
                        enabled = true;
                    }
                    else
                    {
                        enabled = false;
                    }
                }
                 
            }
            catch (Exception e)
            {
                Logger.LogException("MixpanelUtiles: Participate: can't get the value of Participate",e);
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }

            return enabled;
        }

        public static void enableOnlyTls12_13()
        {
            // Assignment replaces any protocols set earlier in the process, so only TLS 1.2 (plus
            // TLS 1.3 where available) remains enabled for every request.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            //this covers the new tls13 without failing in cases when framework doesn't support it.
            var allTypes = (SecurityProtocolType[])Enum.GetValues(typeof(SecurityProtocolType));
            foreach(var t in allTypes)
            {
                // Probing the enum's values keeps this from assigning an unsupported protocol on
                // frameworks whose SecurityProtocolType has no member with this value.
                if(t.GetHashCode() == 12288)
                {
                    ServicePointManager.SecurityProtocol |= TLS13;
                }
            }
        }


    }
}
