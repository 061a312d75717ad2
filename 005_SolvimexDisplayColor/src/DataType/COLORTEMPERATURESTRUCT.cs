/*
 * Stores a list of sets, each made of three Int16 tables of 15 values, as a byte stream with no
 * header: the red, green and blue tables of every set follow one another. No set count is written,
 * so loadFromBinaryReader works out the number of sets from the stream length. Every table must
 * therefore hold exactly 15 values for a saved file to load back in the same shape. DeSerialize
 * passes errors on to its caller, while LoadFromBinaryFile discards them.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Solvimex.Display.Color.DataType
{
    public struct COLORTEMPERATURESTRUCT
    {
        /// <summary>
        /// One set; Serialize writes Red, Green and Blue in that order with nothing between them.
        /// </summary>
        public struct COLORTEMPERATURECOLLECTION
        {
            public Int16[] Red;

            public Int16[] Green;

            public Int16[] Blue;
        }
    
        public COLORTEMPERATURECOLLECTION[] CollectionArray;


        /// <summary>
        /// Pins the array and copies its raw memory, two bytes per value in native order.
        /// </summary>
        private static byte[] BinarySerializer(Int16[] data)
        {
            int sizeStruct = Marshal.SizeOf(typeof(Int16)) * data.Length;
            GCHandle gch = GCHandle.Alloc(data, GCHandleType.Pinned);
            byte[] writeData = new byte[sizeStruct];
            Marshal.Copy(gch.AddrOfPinnedObject(), writeData, 0, sizeStruct);
            gch.Free();
            return writeData;
        }

        private static Int16[] BinaryDeSerializer(byte[] data, int length)
        {
            int sizeStruct = Marshal.SizeOf(typeof(Int16));
            // Catches a table cut short at the end of the stream before anything is read from the
            // pinned buffer.
            if (data == null || length < 0 || (long)sizeStruct * length > data.Length)
            {
                throw new EndOfStreamException("Table data is shorter than the table size");
            }
            GCHandle gch = GCHandle.Alloc(data, GCHandleType.Pinned);
            Int16[] restore;

            restore = PtrToStructureArray(gch.AddrOfPinnedObject(), length);
            gch.Free();
            return restore;
        }

        /// <summary>
        /// Reads len Int16 values in order, stepping by the marshaled size of each. The bitness
        /// branch keeps the address arithmetic in an integer wide enough for the process.
        /// </summary>
        private static Int16[] PtrToStructureArray(IntPtr pointer, int len)
        {
            Int16[] valtypStruct = new Int16[len];


            for (int i = 0; i < len; i++)
            {
                valtypStruct[i] = (Int16)Marshal.PtrToStructure(pointer, typeof(Int16));
                if (Environment.Is64BitProcess)
                {
                    pointer = new IntPtr(pointer.ToInt64() + Marshal.SizeOf(valtypStruct[i]));
                }
                else
                {
                    pointer = new IntPtr(pointer.ToInt32() + Marshal.SizeOf(valtypStruct[i]));
                }


            }
            return valtypStruct;
        }



        /// <summary>
        /// Throws if CollectionArray or any of its tables is null; an empty array gives an empty
        /// byte result.
        /// </summary>
        public byte[] Serialize()
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(memoryStream))
                {
                    foreach (COLORTEMPERATURECOLLECTION info in CollectionArray)
                    {
                        writer.Write(BinarySerializer(info.Red));
                        writer.Write(BinarySerializer(info.Green));
                        writer.Write(BinarySerializer(info.Blue));
                    }

                    return memoryStream.ToArray();
                }
            }
        }

        private static void loadFromBinaryReader(BinaryReader reader, ref COLORTEMPERATURESTRUCT data)
        {
            // Every table is fixed at 15 values, or 30 bytes, so one set takes 90 bytes.
            int readtable = 15;
            int readlength = readtable * Marshal.SizeOf(typeof(Int16));
            // The set count is the stream length divided by 90, rounded down. A 180-byte stream
            // gives two sets, up to 89 trailing bytes are never read, and an empty stream gives an
            // empty array.
            data.CollectionArray = new COLORTEMPERATURECOLLECTION[(int)(reader.BaseStream.Length / (3 * readlength))];

            for (int i = 0; i < data.CollectionArray.Length; i++)
            {
                data.CollectionArray[i].Red = BinaryDeSerializer(reader.ReadBytes(readlength), readtable);
                data.CollectionArray[i].Green = BinaryDeSerializer(reader.ReadBytes(readlength), readtable);
                data.CollectionArray[i].Blue = BinaryDeSerializer(reader.ReadBytes(readlength), readtable);

            }
        }


        /// <summary>
        /// Errors, such as a null input array, are rethrown unchanged.
        /// </summary>
        public static COLORTEMPERATURESTRUCT DeSerialize(byte[] value)
        {
            COLORTEMPERATURESTRUCT data = new COLORTEMPERATURESTRUCT();

            try
            {
                using (var memoryStream = new MemoryStream(value))
                {
                    using (var reader = new BinaryReader(memoryStream))
                    {
                        loadFromBinaryReader(reader, ref data);

                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
            return data;

        }

        /// <summary>
        /// Any exception is discarded, so a file that cannot be opened returns a value whose
        /// CollectionArray is null; callers must check for this.
        /// </summary>
        public static COLORTEMPERATURESTRUCT LoadFromBinaryFile(string filename)
        {
            COLORTEMPERATURESTRUCT data = new COLORTEMPERATURESTRUCT();
            try
            {
                using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                using (var reader = new BinaryReader(stream))
                {
                    loadFromBinaryReader(reader, ref data);
                }
            }
            catch (Exception)
            {

            }
            return data;

        }

        /// <summary>
        /// Overwrites any existing file, and errors reach the caller.
        /// </summary>
        public void SaveToBinaryFile(string filename)
        {
            try
            {
                using (var stream = new FileStream(filename, FileMode.Create))
                using (var writer = new BinaryWriter(stream))
                {
                    writer.Write(Serialize());
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }


}
