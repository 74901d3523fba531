using System;
using System.Text;

namespace TELLERA.Components.Synchronization.Mailbox
{
    /// <summary>
    /// Identifies a message by a 32-bit P and a 64-bit ID; Null (0, 0) marks an address that could
    /// not be parsed.
    /// </summary>
    public struct TelleraMessageIdentity
    {
        private const int ADDRESS_ARRAY_SIZE = 12;
        public Int32 P;
        public Int64 ID;

        public static readonly TelleraMessageIdentity Null = new TelleraMessageIdentity(0, 0);

        //create set based on store and ID
        public TelleraMessageIdentity(Int32 p, Int64 id)
        {
            this.P = p;
            this.ID = id;
        }

        //convert the Identity to string for storing as identity
        public override string ToString()
        {
            return new StringBuilder().Append(P).Append(':').Append(ID).ToString();
        }

        
        /// <summary>
        /// Convert the Mail Identity to an array of bytes.
        /// The format of the byte array should follow the right data type
        /// that the web service server can interpret it given a different
        /// programming language.
        /// Int32 uses 4 bytes, and in this case P is an Int32
        /// Int64 uses 8 bytes, and in this case ID is an Int64
        /// 4 + 8 = 12 which is why we are creating a byte array of 12 bytes
        /// </summary>
        /// <returns>a byte array representing the Mail Identity</returns>
        public byte[] ToByteArray()
        {
            // Bytes are written least significant first, which matches BitConverter in Create on
            // little-endian machines.
            return new byte[] {
                        (byte)this.P,
                        (byte)(this.P >> 8),
                        (byte)(this.P >> 16),
                        (byte)(this.P >> 24),

                        (byte)this.ID,
                        (byte)(this.ID >> 8),
                        (byte)(this.ID >> 16),
                        (byte)(this.ID >> 24),
                        (byte)(this.ID >> 32),
                        (byte)(this.ID >> 40),
                        (byte)(this.ID >> 48),
                        (byte)(this.ID >> 56)
                };
        }

        // Convert the 12-byte array back to an TelleraMessageIdentity
        // If the array is not exactly 12 bytes long then return Null
        public static TelleraMessageIdentity Create(byte[] address)
        {
            // A null array throws here rather than giving Null.
            if (address.Length != ADDRESS_ARRAY_SIZE)
            {
                return Null;
            }

            // P comes from bytes 0 to 3 and ID from bytes 4 to 11.
            return new TelleraMessageIdentity(BitConverter.ToInt32(address, 0), BitConverter.ToInt64(address, 4));
        }

        //Override Equals method for comparing other object to this instance
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is TelleraMessageIdentity))
            {
                return false;
            }

            TelleraMessageIdentity mi = (TelleraMessageIdentity)obj;
            return P == mi.P && ID == mi.ID;
        }

        //Override hash code method to fix up the warning coming from compiler
        public override int GetHashCode()
        {
            // Values that are equal always give equal hashes; any identity with ID 0 hashes to 0.
            return (int) ((P + 27) * ID);
        }

        //Equal method of the class
        public static bool operator ==(TelleraMessageIdentity i1, TelleraMessageIdentity i2)
        {
            return i1.Equals(i2);
        }

        //Not equal method of the class
        public static bool operator !=(TelleraMessageIdentity i1, TelleraMessageIdentity i2)
        {
            return !i1.Equals(i2);
        }
    }
}
