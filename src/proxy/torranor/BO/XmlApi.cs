/*
 * Defines the XML shapes of a service reply. ServiceResponse is the root element, with status
 * attributes and one nested BaseResponse payload. ServersResponse is the one payload type shown,
 * carrying a list of ServerEntry records. The XmlInclude attributes on BaseResponse let
 * XmlSerializer write and read a derived payload through the base-typed Response field.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace proxy.torranor.BO
{
    public class XmlApi
    {
        /// <summary>
        /// Result codes carried in ServiceResponse.Result; XmlSerializer writes and reads the
        /// member name rather than the number, so renaming a member changes the XML.
        /// </summary>
        public enum ResponseType
        {
            OK = 0,
            UnknownError = 1,
            MachineKeyMissing = 2,
            VersionKeyMissing = 3,
            LicenseKeyMissing = 4,

            VersionKeyInvalid = 5,
            VersionKeyDisabled = 6,
            LicenseKeyInvalid = 7,
            LicenseKeyDisabled = 8,
            LicenseKeyExpired = 9,
            EmailMissing = 10,

            DemoEmailLimitReached = 11,
            DemoMachineKeyLimitReached = 12,
            DemoEmailMachineKeyLimitReached = 13,
            EmailInvalid = 14,
            EmailDomainDisabled = 15,

            AccessKeyInvalid = 16,
            ApiKeyInvalid = 17,
            AccessIPInvalid = 18,
            MaxMachineKeyLimitReached = 19

        }

        /// <summary>
        /// The XmlRoot name applies only when a ServerEntry is itself the document root; as an item
        /// of ServersResponse.Servers it is written under its type name.
        /// </summary>
        [XmlRoot("IdentityDefinition", Namespace = "", IsNullable = false)]
        public class ServerEntry
        {
            /// <summary>
            /// Strings start as string.Empty, so an attribute missing from the XML leaves an empty
            /// value rather than null.
            /// </summary>
            private string _name = string.Empty;
            private string _mainIp = string.Empty;
            private string _code = string.Empty;
            private int _id = 0;
            private bool _enabled = false;
            private bool _active = false;

            [XmlAttribute()]
            public string Code
            {
                get { return _code; }
                set { _code = value; }
            }

            [XmlAttribute()]
            public bool Enabled
            {
                get { return _enabled; }
                set { _enabled = value; }
            }

            [XmlAttribute()]
            public bool Active
            {
                get { return _active; }
                set { _active = value; }
            }
           
            [XmlAttribute()]
            public string MainIp
            {
                get { return _mainIp; }
                set { _mainIp = value; }
            }

            [XmlAttribute()]
            public int Id
            {
                get { return _id; }
                set { _id = value; }
            }

            [XmlAttribute()]
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
        }

        /// <summary>
        /// Listing the derived types here lets XmlSerializer accept them wherever a BaseResponse is
        /// declared, marking them with an xsi:type attribute.
        /// </summary>
        [XmlInclude(typeof (ServerEntry))]
        [XmlInclude(typeof(ServersResponse))]
        public class BaseResponse
        {

        }

        [XmlRoot("Servers", Namespace = "", IsNullable = false)]
        public class ServersResponse : BaseResponse
        {
            /// <summary>
            /// Servers has no setter: XmlSerializer fills a get-only list by calling Add on the
            /// existing instance, so the list must be created here.
            /// </summary>
            private List<ServerEntry> _servers = new List<ServerEntry>();

            [XmlArray()]
            public List<ServerEntry> Servers
            {
                get
                {
                    return _servers;
                }
            }
        }

        [XmlRoot("Response", Namespace = "", IsNullable = false)]
        public class ServiceResponse
        {
            /// <summary>
            /// Declared as the base type; the concrete payload is written with xsi:type and
            /// restored as that subclass. It stays null when the element is absent.
            /// </summary>
            [XmlElement()]
            public BaseResponse Response = null;

            [XmlAttribute()]
            public bool AppDepreciated = false;

            [XmlAttribute()]
            public double LicenseDaysRemaining = 0;

            [XmlAttribute()]
            public bool IsDemo = false;

            /// <summary>
            /// Defaults to OK, so a reply without a Result attribute reads as success.
            /// </summary>
            [XmlAttribute()]
            public ResponseType Result = ResponseType.OK;

            [XmlAttribute()]
            public string AccessKey = null;

           
            [XmlAttribute()]
            public string EncryptKey = null;

            [XmlAttribute()]
            public string LatestVersion = string.Empty;
        }

    }
}
