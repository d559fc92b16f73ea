using System;

namespace Talralor.SmartTouch.Model
{
    /// <summary>
    /// A preset contains a Name and a Configuration
    /// </summary>
    public class Preset
    {
        /// <summary>
        /// Name and configuration are stored exactly as given, with no null checks.
        /// </summary>
        public Preset(string name, Configuration configuration)
        {
            this.Name = name;
            this.Configuration = configuration;
        }

        /// <summary>
        /// Name/ID of this preset
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Configuration assigned to Name/ID
        /// </summary>
        public Configuration Configuration { get; private set; }

        /// <summary>
        /// Gives back a string representation of this object.
        /// </summary>
        /// <returns>
        /// String snippet
        /// </returns>
        public override string ToString()
        {
            // Configuration is printed first, through its own ToString; a null argument prints as
            // an empty string.
            return string.Format("Configuration:{0} Name:{1}", this.Configuration, this.Name);
        }
    }
}
