/*
 * Converts between hexadecimal text and integers, chars or byte arrays, and turns digit strings
 * into integers through BCDToInt. The parsing methods first check that the input has even length
 * and contains only hex digits, using IsHexDigit and throwing the nested HexException subclasses.
 * They then decode each two-character pair with HexToByte. The formatting overloads produce
 * fixed-width uppercase hex, and byte arrays are either concatenated or joined by a spacer.
 */
using System;

namespace TELLERA.Components.Converters
{
	public class Hex
	{
		#region Exception Classes
		/// <summary>
		/// Common base for the length and character errors, so callers can catch either one with a
		/// single handler.
		/// </summary>
		public class HexException : Exception{
			public HexException() : base(){}
		}

		public class IllegalHexLengthException : HexException{
			public IllegalHexLengthException() : base(){}
		}

		public class IllegalHexCharException : HexException{
			public IllegalHexCharException() : base(){}
		}
		#endregion

		#region Class Methods

		public static int BCDToInt(string bcd)
		{
			// Each character is weighted by a power of ten counted from the right, so "123" gives
			// 3*1 + 2*10 + 1*100 = 123. An empty string gives 0.
			double retVal=0;
			for(int i=0; i<bcd.Length; i++)
			{
				retVal+=System.Math.Pow(10, i)*(bcd[bcd.Length-i-1]-'0'); 
			}
			return Convert.ToInt16(retVal);
		}

		/// <summary>
		/// Ensures a string is a hex encoded string and returns the 
		/// number of bytes represented by the hex encoded string.
		/// </summary>
		/// <param name="hexString">A valid hex string</param>
		/// <returns>the number of bytes represented by the hex encoded string</returns>
		public static int GetByteCount(string hexString)
		{
			// Two hex characters make one byte, so "1A2" is rejected before any character is
			// looked at.
			if(hexString.Length % 2 != 0)
				throw new IllegalHexLengthException();
			for(int i=0; i<hexString.Length; i++)
			{
				char ch = hexString[i];
				if(!IsHexDigit(ch))
					throw new IllegalHexCharException();
			}
			return hexString.Length / 2;
		}
		/// <summary>
		/// Returns the byte[] from a hex encoded string.
		/// </summary>
		/// <param name="hexString">A valid hex string</param>
		/// <returns>A byte array that corresponds to the hex encoded string.</returns>
		public static byte[] GetBytes(string hexString)
		{
			if(hexString.Length % 2 != 0)
				throw new IllegalHexLengthException();
			for(int i=0; i<hexString.Length; i++)
			{
				char ch = hexString[i];
				if(!IsHexDigit(ch))
					throw new IllegalHexCharException();
			}
			// Pair i starts at character 2*i, so "1A2B" yields {0x1A, 0x2B}. An empty string
			// passes both checks and yields an empty array.
			byte[] retArray = new byte[hexString.Length / 2];
			for(int i=0; i<retArray.Length; i++)
				retArray[i] = HexToByte(hexString.Substring(2*i, 2));
			return retArray;
		}

        public static byte[] HexToByteArray(string value)
        {
            if (value.Length % 2 != 0)
                throw new IllegalHexLengthException();
            for (int i = 0; i < value.Length; i++)
            {
                char ch = value[i];
                if (!IsHexDigit(ch))
                    throw new IllegalHexCharException();
            }
            byte[] retArray = new byte[value.Length / 2];
            for (int i = 0; i < retArray.Length; i++)
                retArray[i] = HexToByte(value.Substring(2 * i, 2));
            return retArray;
        }

        public static int HexToInt(string value)
        {
            if (value.Length > 8)
                throw new System.ArgumentException("The hexidecimal string must be 8 characters or less in length");

            // An 8-digit value with the top bit set parses as negative, so "FFFFFFFF" returns -1.
            return System.Int32.Parse(value, System.Globalization.NumberStyles.HexNumber);
        }

		public static char ToChar(string HexString)
		{
			// Only 1 or 2 digits are accepted, so the result is a char code from 0 to 255; "41"
			// gives 'A'.
			return (char) HexToByte(HexString);
		}
		
		public static int ToInt32(string HexString)
		{
			return HexToByte(HexString);
		}

		public static string ToString(char value)
		{
			int intChar = value;
			return intChar.ToString("X2");
		}

		public static string ToString(short value)
		{
			return value.ToString("X4");
		}

		public static string ToString(int value)
		{
			return value.ToString("X8");
		}

		public static string ToString(long value)
		{
			return value.ToString("X16");
		}

		public static string ToString(byte[] bytes)
		{
			return ToString(bytes, 0, bytes.Length);
		}

		public static string ToString(byte[] bytes, int offset, long length)
		{
			string retVal = "";
			// Indices past the end of the array raise an exception, which the catch wraps in an
			// ApplicationException.
			for(long i=offset; i<offset+length; i++)
			{
				try
				{
					retVal+=bytes[i].ToString("X2");
				}
				catch(Exception){
					throw new ApplicationException("Problem with Hex.ToString" + bytes);
				}
			}
			return retVal;
		}

		public static string ToString(byte[] bytes, char spacer)
		{
			string retVal = "";
			for(int i=0; i<bytes.Length; i++)
			{
				try
				{
					// The spacer goes before every byte except the first, so no separator leads or
					// trails.
					if(retVal.Length>0)
						retVal+=spacer;
					retVal+=ToString(bytes[i]);
				}
				catch{
					throw new ApplicationException("Problem with HexEncoding.ToString" + bytes);
				}
			}
			return retVal;
		}

		public static string ToString(byte[] bytes, int offset, int length, char spacer)
		{
			string retVal = "";
			for(int i=offset; i<offset+length; i++)
			{
				try
				{
					if(retVal.Length>0)
						retVal+=spacer;
					retVal+=ToString(bytes[i]);
				}
				catch{
					throw new ApplicationException("Problem with HexEncoding.ToString" + bytes);
				}
			}
			return retVal;
		}

		public static bool InHexFormat(string hexString)
		{
			bool retVal = true;

			// Stops at the first non-hex character. An empty string returns true, and unlike
			// GetBytes this does not require an even length.
			foreach(char digit in hexString)
			{
				if(!IsHexDigit(digit))
				{
					retVal = false;
					break;
				}
			}
			return retVal;
		}


		public static bool IsHexDigit(char c)
		{
			int numA = Convert.ToInt32('A');
			int num0 = Convert.ToInt32('0');
			// Upper-casing lets 'a'-'f' match the 'A'-'F' range, which ends before 'G'.
			c = char.ToUpper(c);
			int numChar = Convert.ToInt32(c);
			if (numChar >= numA && numChar < (numA + 6))
				return true;
			if (numChar >= num0 && numChar < (num0 + 10))
				return true;
			return false;
		}

		public static byte HexToByte(string hex)
		{
			if (hex.Length > 2 || hex.Length <= 0)
				throw new ArgumentException("hex must be 1 or 2 characters in length");
			// "F" gives 15 and "FF" gives 255. Two digits cannot exceed a byte.
			return byte.Parse(hex, System.Globalization.NumberStyles.HexNumber);
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		private Hex()
		{
			// Throwing here also blocks instances that are created through reflection.
			throw new NotSupportedException("There are no non-static methods for the Hex class");
		}
		#endregion
	}
}
