using System;
using System.Text;
using System.Security.Cryptography;

namespace TELLERA.Utils
{
    /// <summary>
    /// This class wrapps the calls to the RNGCryptoServiceProvider class
    /// and convert the cryptographic result to appropriate type
    /// </summary>
    public class SecureRandomWrapper
    {
        /// <summary>
        /// Datamember of type RNGCryptoServiceProvider.
        /// </summary>
        private RNGCryptoServiceProvider m_rnd;

        /// <summary>
        /// Initializes an instance of SecureRandomWrapper
        /// </summary>
        /// <param name="rnd">The real random number generator</param>
        public SecureRandomWrapper(RNGCryptoServiceProvider rnd)
        {
            this.m_rnd = rnd;
        }

        /// <summary>
        /// A wrapper function for RNGCryptoServiceProvider.GetBytes function
        /// </summary>
        /// <param name="data">The array of bytes to fill</param>
        /// <returns>An array a byte containing various values></returns>
        public byte[] GetBytes(byte[] data)
        {
            // Fills the caller's array in place and returns that same array.
            m_rnd.GetBytes(data);
            return data;
        }

        /// <summary>
        /// A wrapper function for RNGCryptoServiceProvider.GetNonZeroBytes function
        /// </summary>
        /// <param name="data">The array of bytes to fill</param>
        /// <returns>An array a byte contatining various values</returns>
        public byte[] GetNonZeroBytes(byte[] data)
        {
            // Same as GetBytes except every byte written is non-zero.
            m_rnd.GetNonZeroBytes(data);
            return data;
        }

        /// <summary>
        /// Returns a random integer confined in the range between minValue and maxValue
        /// </summary>
        /// <param name="minValue">Defines the minimum acceptable value</param>
        /// <param name="maxValue">Defines the maximum acceptable value</param>
        /// <returns>An integer result between minValue and maxValue</returns>
        public int GetInt(int minValue, int maxValue)
        {
            // Clearing the top bit of the last byte, which is the sign byte on little-endian
            // machines, makes the value non-negative, 0 to int.MaxValue.
            byte[] test = new byte[4];
            m_rnd.GetBytes(test);
            test[3] &= 0x7F; //strip the highest bit

            //convert it into a positive int32
            int randomInteger = BitConverter.ToInt32(test, 0);
            //get the size of our desired range
            long len = (long)maxValue - minValue + 1;
            //return a random number in our desired range
            return (int)(minValue + (randomInteger % len));
        }
    }
}
