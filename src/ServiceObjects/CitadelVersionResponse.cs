/*
 * Settable property bag describing one published version: names, platform, channels, string-keyed
 * binary and documentation maps, and image URLs. Collections stay null unless assigned.
 * EndOfSupportDate is nullable, so a missing value is distinct from zero.
 */
using System;
using System.Collections.Generic;

namespace Quabenor.Outlook.AddIn.ServiceObjects
{
    public class CitadelVersionResponse
    {
        public string Name { get; set; }

        public string Platform { get; set; }

        public string Version { get; set; }

        public string ProductVersion { get; set; }

        public List<string> Channels { get; set; }

        public string Optionality { get; set; }

        public Dictionary<string, string> Binaries { get; set; }

        public Dictionary<string, string> Documentation { get; set; }

        public List<string> PreviewImageUrls { get; set; }

        public long CreationDate { get; set; }

        public long? EndOfSupportDate { get; set; }

        public bool RequiresPlan { get; set; }
    }
}
