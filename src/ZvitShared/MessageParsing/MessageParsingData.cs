/*
 * Holds the parsed result types: an OpInfo owns a signer list that is created with it, cannot be
 * replaced and is filled by adding to it, and each OpSigner carries a title, a DRFO and a name.
 */
using System.Collections.Generic;

namespace ZvitShared.MessageParsing
{
    /// <summary>What DocOpParser reads out of an operation block.</summary>
    public class MessageParsingData
    {
        public class OpInfo
        {
            public List<OpSigner> Signers { get; } = new List<OpSigner>();
        }

        public class OpSigner
        {
            public string Title { get; set; }

            public string DRFO { get; set; }

            public string Name { get; set; }
        }
    }
}
