using System;
using System.Linq;

namespace Talralor.SmartTouch.Model
{
    public class Configuration
    {
        /// <summary>
        /// This value is used to describe an invalid setting  for a parameter.
        /// </summary>
        public const Byte InvalidValue = 0x00;

        /// <summary>
        /// Constructor sets this object's properties.
        /// </summary>
        /// <param name="brightness"></param>
        /// <param name="temperature"></param>
        /// <param name="direction"></param>
        public Configuration(int brightness, int temperature, int direction)
        {
            this.Brightness = brightness;
            this.Temperature = temperature;
            this.Direction = direction;
        }

        /// <summary>
        /// A copy construct.
        /// </summary>
        /// <param name="configuration"></param>
        public Configuration(Configuration configuration)
        {
            this.Brightness = configuration.Brightness;
            this.Temperature = configuration.Temperature;
            this.Direction = configuration.Direction;
        }

        /// <summary>
        /// This constructor is only used internally, if data is read from a device. 
        /// It takes the bytes as they are and does not check them against InvalidValue.
        /// </summary>
        /// <param name="data"></param>
        internal Configuration(byte[] data)
        {
            this.Brightness = data[0];
            this.Temperature = data[1];
            this.Direction = data[2];
        }

        /// <summary>
        /// Brightness parameter of the smart touch LED. In Valid at least 1 and maximum 100 (0x64)
        /// </summary>
        public int Brightness { get; private set; }
        /// <summary>
        /// Temperature parameter of the smart touch LED. In Valid at least 1 and maximum 100 (0x64)
        /// </summary>
        public int Temperature { get; private set; }
        /// <summary>
        /// Direction of the ALS. In Valid at least 1 and maximum 100 (0x64)
        /// </summary>
        public int Direction { get; private set; }
        /// <summary>
        /// Gives back true if all the properties have a valid value. 
        /// </summary>
        public bool Valid
        {
            get
            {
                return (Brightness >= 0x01 && Brightness <= 0x64 &&
                        Temperature >= 0x01 && Temperature <= 0x64 &&
                        Direction >= 0x01 && Direction <= 0x64);
            }
        }
        /// <summary>
        /// Convert this object to be a byte array.
        /// All properties are converted to a byte. If this object is not valid then the byte array will contain default 0 bytes.
        /// </summary>
        /// <returns>
        /// An array of byte
        /// </returns>
        internal byte[] ToByteArray()
        {
            byte[] bytes = new byte[3];
            if (Valid)
            {
                bytes[0] = (byte)this.Brightness;
                bytes[1] = (byte)this.Temperature;
                bytes[2] = (byte)this.Direction;
            }
            else
            {
                bytes[0] = InvalidValue;
                bytes[1] = InvalidValue;
                bytes[2] = InvalidValue;
            }

            return bytes;
        }

        /// <summary>
        /// Gives back a string representation of this object.
        /// </summary>
        /// <returns>
        /// String snippet
        /// </returns>
        public override string ToString()
        {
            return string.Format("Brightness:{0} Temperature:{1} Direction:{2}",
                                  this.Brightness, this.Temperature, this.Direction);
        }
    }
}
