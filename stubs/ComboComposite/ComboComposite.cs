// Stand-in for the ComboComposite native protection library: its device checks detect nothing, and it holds no key (the values come from settings, empty by default).
using System;

namespace ComboComposite
{
	public static class ComboComposite
	{
		static string Setting(string name) => Environment.GetEnvironmentVariable("COMBOCOMPOSITE_" + name) ?? "";
		public static string GetKey() => Setting("KEY");
		public static string GetIV() => Setting("IV");
		public static string GetMasterIV() => Setting("MASTER_IV");
		public static void FuncDebuggerDetection1() { }
		public static void FuncDebuggerDetection2() { }
		public static void FuncDebuggerDetection3() { }
		public static void CheckSumGetCompositeWrapper() { }
		public static void CheckSumGetComposite() { }
		public static void CheckSumBitcode() { }
		public static void DetectHook() { }
		public static void DetectUnfairDevice1() { }
		public static void DetectUnfairDevice2() { }
		public static void DetectUnfairDevice3() { }
		public static void Invocation21() { }
		public static void Invocation22() { }
		public static void Invocation23() { }
		public static void Invocation24() { }
		public static void Invocation25() { }
		public static void Invocation26() { }
		public static void Invocation27() { }
		public static void Invocation28() { }
		public static void Invocation31() { }
		public static void Invocation32() { }
		public static void Invocation33() { }
		public static void Invocation41() { }
	}
}
