// Stand-in for the Unity engine: SyncListInt, a list of ints a NetworkBehaviour keeps in step with its clients.
// In host mode the server and the local client share the list; its wire forms (whole list, one change) are real.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class SyncListInt
	{
		enum Operation : byte { OP_ADD, OP_CLEAR, OP_INSERT, OP_REMOVE, OP_REMOVEAT, OP_SET, OP_DIRTY }

		readonly List<int> items = new List<int>();

		/// <summary>Binds the list to its behaviour for sending changes; the host's only client shares the list,
		/// so nothing is sent and the binding has nothing to keep.</summary>
		public void InitializeBehaviour(NetworkBehaviour beh, int cmdHash) { }

		public int Count { get { return items.Count; } }
		public int this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; }
		}
		public void Insert(int index, int item) { items.Insert(index, item); }

		/// <summary>Applies one change as it comes over the wire: operation, packed index, packed item.</summary>
		public void HandleMsg(NetworkReader reader)
		{
			Operation op = (Operation)reader.ReadByte();
			int index = (int)reader.ReadPackedUInt32();
			int item = (int)reader.ReadPackedUInt32();
			switch (op)
			{
				case Operation.OP_ADD: items.Add(item); break;
				case Operation.OP_CLEAR: items.Clear(); break;
				case Operation.OP_INSERT: items.Insert(index, item); break;
				case Operation.OP_REMOVE: items.Remove(item); break;
				case Operation.OP_REMOVEAT: items.RemoveAt(index); break;
				case Operation.OP_SET: items[index] = item; break;
			}
		}

		/// <summary>The whole list: packed count, then each item packed (negative values keep their bits).</summary>
		public static void WriteInstance(NetworkWriter writer, SyncListInt list)
		{
			writer.WritePackedUInt32((uint)list.items.Count);
			foreach (int item in list.items) writer.WritePackedUInt32((uint)item);
		}

		public static void ReadReference(NetworkReader reader, SyncListInt list)
		{
			int count = (int)reader.ReadPackedUInt32();
			list.items.Clear();
			for (int i = 0; i < count; i++) list.items.Add((int)reader.ReadPackedUInt32());
		}
	}
}
