/*
 * Static helpers that convert between signed-byte, byte, char, string and object arrays, and write
 * an exception's stack trace to a writer. Each conversion allocates a new array of the same length
 * as its input and maps elements one by one.
 */
using System;

namespace Arkanoid
{
    public class SupportClass
    {
        public static void WriteStackTrace(System.Exception throwable, System.IO.TextWriter stream)
        {
            // Only the stack trace is written, not the exception's message or type; Flush pushes
            // it out immediately.
            stream.Write(throwable.StackTrace);
            stream.Flush();
        }

        public static char[] ToCharArray(sbyte[] sByteArray)
        {
            char[] charArray = new char[sByteArray.Length];
            // Routing through ToByteArray turns negative values into 128–255 first (for example,
            // -1 becomes 255) before they are copied into chars.
            ToByteArray(sByteArray).CopyTo(charArray, 0);
            return charArray;
        }

        public static char[] ToCharArray(byte[] byteArray)
        {
            char[] charArray = new char[byteArray.Length];
            byteArray.CopyTo(charArray, 0);
            return charArray;
        }

        public static byte[] ToByteArray(sbyte[] sbyteArray)
        {
            byte[] byteArray = new byte[sbyteArray.Length];
            for (int index = 0; index < sbyteArray.Length; index++)
                byteArray[index] = (byte)sbyteArray[index];
            return byteArray;
        }

        public static byte[] ToByteArray(string sourceString)
        {
            byte[] byteArray = new byte[sourceString.Length];
            // The cast keeps only the low 8 bits of each char, so U+0141 becomes 0x41.
            for (int index = 0; index < sourceString.Length; index++)
                byteArray[index] = (byte)sourceString[index];
            return byteArray;
        }

        public static byte[] ToByteArray(object[] tempObjectArray)
        {
            byte[] byteArray = new byte[tempObjectArray.Length];
            for (int index = 0; index < tempObjectArray.Length; index++)
                byteArray[index] = (byte)tempObjectArray[index];
            return byteArray;
        }
    }
}
