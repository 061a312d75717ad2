/*
 * Holds three parallel tables (Red, Green, Blue) of Count values of type T behind a 12-byte
 * header, and converts them to and from bytes and files. UnitSize records the bit width of T, and
 * the loader uses it to size each table. The one-byte checksum covers only the table bytes: it is
 * set through CalculateChecksum and checked with IsOKChecksum. loadFromBinaryReader must mirror
 * Serialize's field order, and the loaders report failure only by leaving a zeroed signature that
 * IsOKSignature rejects.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Solvimex.Display.Color.DataType
{
    public struct LUTSTRUCT<T> where T : struct
    {
        public byte[] Signature;
 
        /// <summary>
        /// Number of values in each of the three tables; Init does not set it.
        /// </summary>
        public UInt32 Count;

     
        /// <summary>
        /// Bits per table value, for example 16 when T is UInt16; it decides how many bytes the
        /// loader takes for each table.
        /// </summary>
        public byte UnitSize;

        
        public byte Checksum;

        public UInt16 Reserved;

        public T[] Red;

        public T[] Green;

        public T[] Blue;


        /// <summary>
        /// UnitSize comes from T's marshaled size: a two-byte T gives 2*8 = 16. Count, Checksum and
        /// the tables are left for the caller to fill.
        /// </summary>
        public void Init()
        {
            ASCIIEncoding enc = new ASCIIEncoding();
            Signature = new byte[4];
            enc.GetBytes("_LUT", 0, 4, Signature, 0);
            UnitSize = (byte)(Marshal.SizeOf(typeof(T)) * 8);
            Reserved = 0;
        }

        /// <summary>
        /// The header is 4+4+1+1+2 = 12 bytes. For a two-byte T and 256 entries the total is 12 +
        /// 2*256*3 = 1548.
        /// </summary>
        public static int GetSize( int tablesize)
        {
            int size = 0;
            size += sizeof(UInt32);
            size += sizeof(UInt32);
            size += sizeof(byte);
            size += sizeof(byte);
            size += sizeof(ushort);
            size += Marshal.SizeOf(typeof(T)) * tablesize * 3;
            return size;
        }

        /// <summary>
        /// Valid when Checksum plus the table byte sum is 0 modulo 256.
        /// </summary>
        public bool IsOKChecksum()
        {
            if (((CalcSum() + Checksum) & 0xff) != 0) return false;

            return true;
        }

        public bool IsOKSignature()
        {
            if (Signature == null || Signature.Length != 4)
            {
                return false;
            }

            ASCIIEncoding enc = new ASCIIEncoding();
            byte[] chkdata = new byte[4];
            enc.GetBytes("_LUT", 0, 4, chkdata, 0);

            for (int i = 0; i < chkdata.Length; i++ )
            {
                if (Signature[i] != chkdata[i]) return false;
            }

            return true;
        }

        /// <summary>
        /// The sum wraps modulo 256 as bytes are added, and all three tables must be non-null.
        /// </summary>
        public byte CalcSum()
        {
            byte sum = 0;
            byte[] data = BinarySerializer(Red);
            foreach (byte bt in data)
            {
                sum += bt;
            }
            data = BinarySerializer(Green);
            foreach (byte bt in data)
            {
                sum += bt;
            }
            data = BinarySerializer(Blue);
            foreach (byte bt in data)
            {
                sum += bt;
            }

            return sum;
        }

        /// <summary>
        /// Makes the checksum and the sum add up to 256. A sum of 0 gives 256 cast to byte, which
        /// is 0.
        /// </summary>
        public byte CalculateChecksum()
        {
            return (byte)(256 - CalcSum());
        }

        /// <summary>
        /// Pins the array and copies its marshaled bytes into a new array of element size times
        /// length.
        /// </summary>
        private static byte[] BinarySerializer<VALYETP>( VALYETP[] data ) where VALYETP : struct 
        {
            int sizeStruct = Marshal.SizeOf(typeof(VALYETP)) * data.Length;
            GCHandle gch = GCHandle.Alloc(data, GCHandleType.Pinned);
            byte[] writeData = new byte[sizeStruct];
            Marshal.Copy(gch.AddrOfPinnedObject(), writeData, 0, sizeStruct);
            gch.Free();
            return writeData;
        }

        private static VALTYPE[] BinaryDeSerializer<VALTYPE>(byte[] data, int length) where VALTYPE : struct 
        {
            int sizeStruct = Marshal.SizeOf(typeof(VALTYPE));
            // Rejects data that holds fewer than length values. This happens when ReadBytes
            // reaches the end of the stream, or when UnitSize is smaller than T's bit width.
            if (data == null || length < 0 || (long)sizeStruct * length > data.Length)
            {
                throw new EndOfStreamException("Table data is shorter than the table size");
            }
            GCHandle gch = GCHandle.Alloc(data, GCHandleType.Pinned);
            VALTYPE[] restore;

            restore = PtrToStructureArray<VALTYPE>(gch.AddrOfPinnedObject(), length);
            gch.Free();
            return restore;
        }

        /// <summary>
        /// Reads len values of VALTYPE in order, stepping by each value's marshaled size.
        /// </summary>
        private static VALTYPE[] PtrToStructureArray<VALTYPE>(IntPtr pointer, int len) where VALTYPE : struct 
        {
            VALTYPE[] valtypStruct = new VALTYPE[len];


            for (int i = 0; i < len; i++)
            {
                valtypStruct[i] = (VALTYPE)Marshal.PtrToStructure(pointer, typeof(VALTYPE));
                if (Environment.Is64BitProcess)
                {
                    pointer = new IntPtr(pointer.ToInt64() + Marshal.SizeOf(valtypStruct[i]));
                }else{
                    pointer = new IntPtr(pointer.ToInt32() + Marshal.SizeOf(valtypStruct[i]));
                }
                

            }
            return valtypStruct;
        }



        /// <summary>
        /// The order must match loadFromBinaryReader. Signature must hold exactly 4 bytes, because
        /// byte arrays are written without a length prefix.
        /// </summary>
        public byte[] Serialize()
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(memoryStream))
                {
                    writer.Write(Signature);
                    writer.Write(Count);
                    writer.Write(UnitSize);
                    writer.Write(Checksum);
                    writer.Write(Reserved);
                    writer.Write(BinarySerializer( Red ));
                    writer.Write(BinarySerializer(Green));
                    writer.Write(BinarySerializer(Blue));

                    return memoryStream.ToArray(); 
                }
            }
        }

        private static void loadFromBinaryReader(BinaryReader reader ,ref LUTSTRUCT<T> data )
        {
            data.Signature = reader.ReadBytes(4);
            data.Count = reader.ReadUInt32();
            data.UnitSize = reader.ReadByte();
            data.Checksum = reader.ReadByte();
            data.Reserved = reader.ReadUInt16();
            // Both fields are unsigned, so this check rejects only zeros.
            if (data.Count <= 0 || data.UnitSize <= 0) throw new Exception("Count or UnitSize is illegal");

            int readtable = (int)data.Count;
            // The file's UnitSize decides how many bytes each table consumes: Count 256 with
            // UnitSize 16 gives 512. T decides how many values are decoded from those bytes.
            int readlength = (readtable * data.UnitSize) / 8;
            data.Red = BinaryDeSerializer<T>(reader.ReadBytes(readlength), readtable);
            data.Green = BinaryDeSerializer<T>(reader.ReadBytes(readlength), readtable);
            data.Blue = BinaryDeSerializer<T>(reader.ReadBytes(readlength), readtable);
        }

        
        /// <summary>
        /// Failures are swallowed and marked by a zeroed Signature, and fields read before the
        /// failure keep their values.
        /// </summary>
        public static LUTSTRUCT<T> DeSerialize(byte[] value)
        {
            LUTSTRUCT<T> data = new LUTSTRUCT<T>();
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
            catch (Exception )
            {
                byte[] chkdata = new byte[4];
                data.Signature = chkdata;

            }
            return data;

        }

    

        /// <summary>
        /// Handles failure the same way as DeSerialize, including a file that is missing or cannot
        /// be opened.
        /// </summary>
        public static LUTSTRUCT<T> LoadFromBinaryFile(string filename)
        {
            LUTSTRUCT<T> data = new LUTSTRUCT<T>();
            try
            {
                using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                using (var reader = new BinaryReader(stream))
                {
                    loadFromBinaryReader(reader, ref data);
                }
            }
            catch (Exception )
            {
                byte[] chkdata = new byte[4];
                data.Signature = chkdata;

            }
            return data;

        }

        /// <summary>
        /// Replaces any existing file and lets errors reach the caller.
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
            catch (Exception)
            {
                throw;
            }
        }

    }
}
