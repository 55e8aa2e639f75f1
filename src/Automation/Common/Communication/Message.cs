/*
 * Carries one action code and a map of string parameters between processes as XML bytes. Serialize
 * writes the object with XmlSerializer and appends byte 2 as an end marker. Deserialize strips the
 * trailing zero bytes and that marker, then parses the rest into a new Message. Both methods
 * return null rather than throwing when any step fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;


namespace Automation.Common.Communication
{
    [Serializable()]
    public class Message
    {
        #region Actions Enum
        /// <summary>
        /// Each member is written as its name in the ActionName attribute. Renaming a member
        /// changes the text that peers exchange, and a name the reading side does not know makes
        /// its Deserialize return null.
        /// </summary>
        [Serializable()]
        public enum Actions
        {
            None,
            Acknolegement,
            Enabled,
            Disabled,
            PlaySingleLineRequest,
            PlayLineUpdateResponse,
            VariableValuesRequest,
            VariableValuesResponse,
            UpdateParameterRequest,
            UpdateSnapImageRequest,
            SnapPointRequest,
            SnapPointResponse,
            HookScriptRequest,
            HookScriptResponse,
            StopDebugPlay,
            VariableValuesResponseForFirstTime,
            MessageAcknowledgement,
        }
        #endregion Actions Enum

        #region Private Variables
        private Actions mActionName;
        /// <summary>
        /// The parameterless constructor sets this to an empty map. The two-argument constructor
        /// and the setter store whatever they are given, including null.
        /// </summary>
        private SerializableDictionary<string, string> mParameters;
        #endregion Private Variables

        #region Public Properties
        [XmlAttribute("ActionName")]
        public Actions ActionName
        {
            get { return mActionName; }
            set { mActionName = value; }
        }

        public SerializableDictionary<string, string> Parameters
        {
            get
            {
                return mParameters;
            }
            set
            {
                mParameters = value;
            }
        }

        #endregion Public Properties

        #region Constructors

        public Message()
        {
            mActionName = Actions.None;
            mParameters = new SerializableDictionary<string, string>();
        }

        public Message(Actions _actionName, SerializableDictionary<string, string> _parameters)
        {
            mActionName = _actionName;
            mParameters = _parameters;
        }

        #endregion Constructors

        #region Serialize & Deserialize
        /// <summary>
        /// Method used to serialize to XML
        /// </summary>
        internal byte[] Serialize()
        {
            // Any exception makes the result null instead of a byte array, so a caller must check
            // the result before sending it.
            try
            {
                MemoryStream ms = new MemoryStream();
                XmlSerializer serializer = new XmlSerializer(typeof(Message));
                serializer.Serialize(ms, this);

                //Add exit character at the end
                List<byte> messageBytes = new List<byte>();
                messageBytes.AddRange(ms.ToArray());
                messageBytes.Add((byte)2);

                return messageBytes.ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Method used to deserialize from XML
        /// </summary>
        /// <param name="bytes"></param>
        internal Message Deserialize(byte[] bytes)
        {
            // Leaves this instance unchanged and returns a newly built Message. It returns null
            // when nothing is left after trimming or when any step throws.
            try
            {
                // For example, a buffer holding the XML, then byte 2, then 0, 0 comes back as the
                // XML alone. A buffer holding only 2 followed by zeros leaves zero bytes, and the
                // check below returns null.
                bytes = RemoveRightSideZeros(bytes);
                if (bytes.Length == 0) return null;
                MemoryStream ms = new MemoryStream(bytes);

                XmlSerializer serializer = new XmlSerializer(typeof(Message));
                // The reader rejects any DTD, which throws and so yields null. The null resolver
                // means no external resource is fetched.
                XmlTextReader reader = new XmlTextReader(ms)
                {
                    WhitespaceHandling = WhitespaceHandling.Significant,
                    Normalization = true,
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null
                };
                return (Message)serializer.Deserialize(reader);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The loop stops with i on the last non-zero byte, which is the end marker, and only the i
        /// bytes before it are copied. An empty or all-zero array leaves i at -1, so the allocation
        /// throws and Deserialize returns null.
        /// </summary>
        private byte[] RemoveRightSideZeros(byte[] bytes)
        {
            int i;
            byte[] result = new byte[0];

            for (i = bytes.Length - 1; i >= 0; i--)
            {
                if (bytes[i].Equals(Convert.ToByte('\0')) == false)
                    break;
            }
            result = new byte[i];

            for (int ii = 0; ii < result.Length; ii++)
                result[ii] = bytes[ii];

            return result;
        }

        #endregion Serialize & Deserialize
    }
}
