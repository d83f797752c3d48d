// Stands in for MiscUtil's EndianBitConverter and Endianness, the base of src/MiscUtil/Conversion/BigEndianBitConverter.cs.
namespace MiscUtil.Conversion
{
	public enum Endianness { LittleEndian, BigEndian }

	public abstract class EndianBitConverter
	{
		public abstract bool IsLittleEndian();
		public abstract Endianness Endianness { get; }
		protected abstract void CopyBytesImpl(long value, int bytes, byte[] buffer, int index);
		protected abstract long FromBytes(byte[] buffer, int startIndex, int bytesToConvert);
	}
}
