// Stand-in for the access-control host's SDK credential formats.
using System;
using System.Collections.Generic;

namespace Genetec.Sdk.Credentials
{
    public abstract class CredentialFormat
    {
        protected CredentialFormat(long cardNumber)
        {
            CardNumber = cardNumber;
        }

        public long CardNumber { get; }

        /// <summary>
        /// The format's name, a space and the card number in hex.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name + " " + CardNumber.ToString("X");
        }
    }

    public class CustomCredentialFormat : CredentialFormat
    {
        /// <summary>
        /// The custom formats that the host defines; the stand-in host defines none until a caller
        /// adds one.
        /// </summary>
        public static ISet<Guid> DefinedFormats { get; } = new HashSet<Guid>();

        public CustomCredentialFormat(Guid formatId, Dictionary<string, string> fields)
            : base(Convert.ToInt64(fields["CardNumber"], 16))
        {
            if (!DefinedFormats.Contains(formatId))
                throw new SdkException("No custom credential format " + formatId + " is defined");
        }

        protected CustomCredentialFormat(long cardNumber)
            : base(cardNumber)
        {
        }
    }

    public class WiegandCsn32CredentialFormat : CustomCredentialFormat
    {
        public WiegandCsn32CredentialFormat(long csn)
            : base(csn)
        {
        }
    }
}
