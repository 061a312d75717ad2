/*
 * Holds four float tables (Red, Green, Blue, White) plus a three-value Black entry behind a
 * 21-byte header, and converts the whole set to and from a flat byte layout in memory or in a
 * file. Serialize and loadFromBinaryReader must keep the same field order, and both the byte-array
 * and file loaders go through loadFromBinaryReader. The one-byte checksum covers only the table
 * bytes: CalculateChecksum gives the value to store in Header.Checksum before saving, and
 * IsOKChecksum checks it after loading. The loaders swallow errors and mark a failed load by
 * zeroing the signature, so callers need IsOKSignature to detect it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Solvimex.Display.Color.DataType
{
    public struct CIExyYSTRUCT
    {
        /// <summary>
        /// Fields appear in serialized order; Signature must hold 4 bytes and Pnp 8 for the header
        /// to take the 21 bytes that GetSize assumes.
        /// </summary>
        public struct CIEHEADER
        {
            public byte[] Signature;
            public byte[] Pnp;
            /// <summary>
            /// Number of three-float entries in each of Red, Green, Blue and White; the loader
            /// reads Black as one fixed three-float entry whatever this holds.
            /// </summary>
            public UInt32 Count;
            public byte Checksum;
            public UInt32 Reserved;
        }

        public CIEHEADER Header;

        public float[] Red;

        public float[] Green;

        public float[] Blue;

        public float[] White;

        public float[] Black;


        /// <summary>
        /// Starts a fresh header, so Count and Checksum are zero. Seven ASCII bytes go into the
        /// eight-byte Pnp buffer, which leaves its last byte zero. The caller must still set Count,
        /// fill the tables and store a checksum before calling Serialize.
        /// </summary>
        public void Init()
        {
            Header = new CIEHEADER();
            ASCIIEncoding enc = new ASCIIEncoding();
            Header.Signature = new byte[4];
            Header.Pnp = new byte[8];
            enc.GetBytes("_xyY", 0, 4, Header.Signature, 0);
            enc.GetBytes("TOS508F", 0, 7, Header.Pnp, 0);
            Header.Reserved = 0;
        }

        /// <summary>
        /// Size is 21 header bytes, then four tables of Count*3 floats, then three floats for
        /// Black. For Count = 16 that is 21 + 4*3*16*4 + 12 = 801 bytes, which is what Serialize
        /// writes when the tables have those lengths.
        /// </summary>
        public int GetSize(int tablesize)
        {

            int size = 0;
            size += sizeof(UInt32);
            size += sizeof(UInt32) * 2;
            size += sizeof(UInt32);
            size += sizeof(byte);
            size += sizeof(UInt32);
            size += Marshal.SizeOf(typeof(Single)) * 3 * (int)Header.Count * 4 + Marshal.SizeOf(typeof(Single)) * 3 ;
            return size;

        }

        /// <summary>
        /// Valid when the stored checksum and the table byte sum add up to a multiple of 256. A sum
        /// of 0x30 needs Checksum 0xD0, since 0x30 + 0xD0 = 0x100. Header bytes are not part of the
        /// sum.
        /// </summary>
        public bool IsOKChecksum()
        {
            if (((CalcSum() + Header.Checksum) & 0xff) != 0) return false;

            return true;
        }

        /// <summary>
        /// Returns false for a missing or wrongly sized signature, and for the four zero bytes the
        /// loaders store after a failed read.
        /// </summary>
        public bool IsOKSignature()
        {
            if (Header.Signature == null || Header.Signature.Length != 4)
            {
                return false;
            }

            ASCIIEncoding enc = new ASCIIEncoding();
            byte[] chkdata = new byte[4];
            enc.GetBytes("_xyY", 0, 4, chkdata, 0);

            for (int i = 0; i < chkdata.Length; i++)
            {
                if (Header.Signature[i] != chkdata[i]) return false;
            }

            return true;
        }

        /// <summary>
        /// Adds every raw byte of the five tables into a byte, so the total wraps modulo 256. No
        /// table may be null, because serializing a table reads its Length.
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
            data = BinarySerializer(White);
            foreach (byte bt in data)
            {
                sum += bt;
            }
            data = BinarySerializer(Black);
            foreach (byte bt in data)
            {
                sum += bt;
            }

            return sum;
        }

        /// <summary>
        /// 256 minus the sum, cast to byte, so a sum of 0 gives 0 rather than 256. Unchanged tables
        /// then pass IsOKChecksum.
        /// </summary>
        public byte CalculateChecksum()
        {
            return (byte)(256 - CalcSum());
        }

        /// <summary>
        /// Pinning keeps the array in place while Marshal.Copy reads it. The bytes come out in the
        /// machine's native float order, four per value.
        /// </summary>
        private static byte[] BinarySerializer( float[] data  )
        {
            int sizeStruct = Marshal.SizeOf(typeof(float)) * data.Length;
            GCHandle gch = GCHandle.Alloc(data, GCHandleType.Pinned);
            byte[] writeData = new byte[sizeStruct];
            Marshal.Copy(gch.AddrOfPinnedObject(), writeData, 0, sizeStruct);
            gch.Free();
            return writeData;
        }

        private static  float[] BinaryDeSerializer(  byte[] data, int length )
        {
            int sizeStruct = Marshal.SizeOf(typeof(float));
            // ReadBytes returns fewer bytes at the end of the stream, so a truncated table is
            // caught here before the pointer loop could run past the buffer.
            if (data == null || length < 0 || (long)sizeStruct * length > data.Length)
            {
                throw new EndOfStreamException("Table data is shorter than the table size");
            }
            GCHandle gch = GCHandle.Alloc(data, GCHandleType.Pinned);
            float[] restore;

            restore = PtrToStructureArray(gch.AddrOfPinnedObject(), length);
            gch.Free();
            return restore;
        }

        /// <summary>
        /// Reads len floats one at a time and advances the pointer by each value's marshaled size.
        /// The bitness branch does the address arithmetic in an integer wide enough for the
        /// process's pointers.
        /// </summary>
        private static float[] PtrToStructureArray(  IntPtr pointer, int len  )
        {
            float[] valtypStruct = new float[len];


            for (int i = 0; i < len; i++)
            {
                valtypStruct[i] = (float)Marshal.PtrToStructure(pointer, typeof(float));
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
        /// The field order must match loadFromBinaryReader. Byte arrays are written without a
        /// length prefix, so Signature and Pnp must already hold 4 and 8 bytes (Init sets both),
        /// and none of the tables may be null.
        /// </summary>
        public byte[] Serialize()
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(memoryStream))
                {
                    writer.Write(Header.Signature);
                    writer.Write(Header.Pnp);
                    writer.Write(Header.Count);
                    writer.Write(Header.Checksum);
                    writer.Write(Header.Reserved);
                    writer.Write(BinarySerializer(Red));
                    writer.Write(BinarySerializer(Green));
                    writer.Write(BinarySerializer(Blue));
                    writer.Write(BinarySerializer(White));
                    writer.Write(BinarySerializer(Black));
                    return memoryStream.ToArray();
                }
            }
        }

        private static void loadFromBinaryReader(BinaryReader reader, ref CIExyYSTRUCT data)
        {
            data.Header.Signature = reader.ReadBytes(4);
            data.Header.Pnp = reader.ReadBytes(8);
            data.Header.Count = reader.ReadUInt32();
            data.Header.Checksum = reader.ReadByte();
            data.Header.Reserved = reader.ReadUInt32();
            // Count is unsigned, so this check rejects only zero.
            if (data.Header.Count <= 0) throw new Exception("Count  is illegal");

            // Each entry is three floats. With Count = 16, each of the four tables is 48 floats
            // read from 192 bytes.
            int readtable = (int)data.Header.Count * 3;
            int readlength = readtable * Marshal.SizeOf(typeof(Single));
            data.Red = BinaryDeSerializer(reader.ReadBytes(readlength), readtable);
            data.Green = BinaryDeSerializer(reader.ReadBytes(readlength), readtable);
            data.Blue = BinaryDeSerializer(reader.ReadBytes(readlength), readtable);
            data.White =BinaryDeSerializer(reader.ReadBytes( readlength ), readtable);
            // Black is always read as three floats (12 bytes), independent of Count.
            data.Black =BinaryDeSerializer(reader.ReadBytes( Marshal.SizeOf(typeof(Single)) * 3), 3);
        }


        /// <summary>
        /// Any failure is caught: a null array, a zero Count or a truncated table. The signature is
        /// then set to four zero bytes so IsOKSignature returns false, and fields read before the
        /// failure keep their values.
        /// </summary>
        public static CIExyYSTRUCT DeSerialize(byte[] value)
        {
            CIExyYSTRUCT data = new CIExyYSTRUCT();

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
                byte[] chkdata = new byte[4];
                data.Header.Signature = chkdata;

            }
            return data;

        }

      

        /// <summary>
        /// Handles failure the same way as DeSerialize, which also covers a file that is missing or
        /// cannot be opened.
        /// </summary>
        public static CIExyYSTRUCT LoadFromBinaryFile(string filename)
        {
            CIExyYSTRUCT data = new CIExyYSTRUCT();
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
                byte[] chkdata = new byte[4];
                data.Header.Signature = chkdata;

            }
            return data;

        }

        /// <summary>
        /// FileMode.Create replaces any existing file, and exceptions are passed on to the caller.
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
