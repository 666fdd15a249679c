// Stand-in for CodeStage Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): obscured numbers as plain value wrappers.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>
	{
		/// <summary>
		/// This struct holds no key and does no cheat detection; the toolkit keeps the number
		/// encrypted in memory and can report tampering.
		/// </summary>
		readonly int value;
		ObscuredInt(int v) { value = v; }
		public static implicit operator ObscuredInt(int v) => new ObscuredInt(v);
		public static implicit operator int(ObscuredInt v) => v.value;
		public static ObscuredInt operator ++(ObscuredInt v) => new ObscuredInt(v.value + 1);
		public static ObscuredInt operator --(ObscuredInt v) => new ObscuredInt(v.value - 1);
		public static bool operator ==(ObscuredInt a, ObscuredInt b) => a.value == b.value;
		public static bool operator !=(ObscuredInt a, ObscuredInt b) => a.value != b.value;
		public bool Equals(ObscuredInt o) => value == o.value;
		public override bool Equals(object o) => o is ObscuredInt v && v.value == value;
		public override int GetHashCode() => value.GetHashCode();
		public int CompareTo(ObscuredInt o) => value.CompareTo(o.value);
		public override string ToString() => value.ToString();
	}

	public struct ObscuredLong : IEquatable<ObscuredLong>, IComparable<ObscuredLong>
	{
		readonly long value;
		ObscuredLong(long v) { value = v; }
		public static implicit operator ObscuredLong(long v) => new ObscuredLong(v);
		public static implicit operator long(ObscuredLong v) => v.value;
		public static ObscuredLong operator ++(ObscuredLong v) => new ObscuredLong(v.value + 1);
		public static ObscuredLong operator --(ObscuredLong v) => new ObscuredLong(v.value - 1);
		public static bool operator ==(ObscuredLong a, ObscuredLong b) => a.value == b.value;
		public static bool operator !=(ObscuredLong a, ObscuredLong b) => a.value != b.value;
		public bool Equals(ObscuredLong o) => value == o.value;
		public override bool Equals(object o) => o is ObscuredLong v && v.value == value;
		public override int GetHashCode() => value.GetHashCode();
		public int CompareTo(ObscuredLong o) => value.CompareTo(o.value);
		public override string ToString() => value.ToString();
	}

	public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>
	{
		readonly float value;
		ObscuredFloat(float v) { value = v; }
		public static implicit operator ObscuredFloat(float v) => new ObscuredFloat(v);
		public static implicit operator float(ObscuredFloat v) => v.value;
		public static ObscuredFloat operator ++(ObscuredFloat v) => new ObscuredFloat(v.value + 1);
		public static ObscuredFloat operator --(ObscuredFloat v) => new ObscuredFloat(v.value - 1);
		public static bool operator ==(ObscuredFloat a, ObscuredFloat b) => a.value == b.value;
		public static bool operator !=(ObscuredFloat a, ObscuredFloat b) => a.value != b.value;
		public bool Equals(ObscuredFloat o) => value.Equals(o.value);
		public override bool Equals(object o) => o is ObscuredFloat v && v.value.Equals(value);
		public override int GetHashCode() => value.GetHashCode();
		public int CompareTo(ObscuredFloat o) => value.CompareTo(o.value);
		public override string ToString() => value.ToString();
	}
}
