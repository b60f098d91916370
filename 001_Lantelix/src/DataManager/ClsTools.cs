/*
 * Static byte-array helpers: a SHA-1 digest, and a Base64 round trip in which each Base64
 * character is stored as one byte.
 */
using System;
using System.Security.Cryptography;

namespace Lantelix.DataManager
{
    class ClsTools
    {
        public static byte[] ToSHA1(byte[] Input)
        {
            
            // A new SHA1Managed is created on each call; the digest is always 20 bytes.
            HashAlgorithm SHA1 = new SHA1Managed();
            return SHA1.ComputeHash(Input);
        }

        /// <summary>
        /// Retour arrière de la fonction "To64"
        /// </summary>
        /// <param name="Input">64Bit de type byte</param>
        /// <returns>64Bit Décrypter de type base64</returns>
        public static byte[] From64(byte[] Input)
        {
            if (Input.Length == 0) { return new byte[0]; }
            char[] TempBin = new char[Input.Length];
            int Zero = 0;
            // Zero bytes are skipped and the remaining bytes are packed to the front, so
            // {'A','A',0,'=','='} becomes "AA==" and decodes to one zero byte. Text that is not
            // valid Base64 makes FromBase64CharArray throw FormatException.
            for (int i = 0; i < TempBin.Length; i++)
            {
                if (Input[i] == 0)
                {
                    Zero++;
                }
                else
                {
                    TempBin[i - Zero] = (char)Input[i];
                }
            }
            return Convert.FromBase64CharArray(TempBin, 0, TempBin.Length - Zero);
        }

        /// <summary>
        /// Permet de stocker tout les caractères 64 dans un tableau de type byte
        /// </summary>
        /// <param name="Input">Byte de type 0-255</param>
        /// <returns>Widestring de 64 caractère</returns>
        public static byte[] To64(byte[] Input)
        {
            char[] Base64 = Convert.ToBase64String(Input).ToCharArray();
            byte[] To64;


            // Base64 characters are all ASCII, so each one fits in one byte; 3 input bytes give 4
            // output bytes.
            To64 = new byte[Base64.Length];

            for (int i = 0; i < To64.Length; i++)
            {
                To64[i] = (byte)Base64[i];
            }
            return To64;
        }
    }
}
