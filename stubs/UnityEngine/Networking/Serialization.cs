// Stand-in for the Unity engine: NetworkWriter and NetworkReader, binary serialization over a MemoryStream.
// Little-endian values, 7-bit packed unsigned integers, length-prefixed UTF-8 strings.
using System.IO;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		readonly MemoryStream stream = new MemoryStream();
		readonly BinaryWriter writer;

		public NetworkWriter() { writer = new BinaryWriter(stream); }

		public short Position { get { return (short)stream.Position; } }
		public byte[] ToArray() { return stream.ToArray(); }

		public void Write(bool value) { writer.Write(value); }
		public void Write(int value) { writer.Write(value); }
		public void Write(float value) { writer.Write(value); }
		public void Write(double value) { writer.Write(value); }
		/// <summary>A null string is written as an empty one.</summary>
		public void Write(string value) { writer.Write(value ?? string.Empty); }
		public void Write(Vector2 value) { writer.Write(value.x); writer.Write(value.y); }

		/// <summary>Seven bits a byte, low bits first; the high bit says another byte follows.</summary>
		public void WritePackedUInt32(uint value)
		{
			while (value >= 0x80) { writer.Write((byte)(value | 0x80)); value >>= 7; }
			writer.Write((byte)value);
		}
	}

	public class NetworkReader
	{
		readonly BinaryReader reader;

		public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer, false)); }

		public byte ReadByte() { return reader.ReadByte(); }
		public bool ReadBoolean() { return reader.ReadBoolean(); }
		public int ReadInt32() { return reader.ReadInt32(); }
		public float ReadSingle() { return reader.ReadSingle(); }
		public double ReadDouble() { return reader.ReadDouble(); }
		public string ReadString() { return reader.ReadString(); }
		public Vector2 ReadVector2() { return new Vector2(reader.ReadSingle(), reader.ReadSingle()); }

		public uint ReadPackedUInt32()
		{
			uint value = 0;
			for (int shift = 0; ; shift += 7)
			{
				byte b = reader.ReadByte();
				value |= (uint)(b & 0x7F) << shift;
				if ((b & 0x80) == 0) return value;
			}
		}
	}
}
