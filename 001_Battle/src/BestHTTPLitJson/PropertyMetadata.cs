/*
 * Reflection record for a member: its MemberInfo, whether it is a field, and its Type.
 */
using System;
using System.Reflection;

namespace BestHTTPLitJson
{
	internal struct PropertyMetadata
	{
		public MemberInfo Info;
		public bool IsField;
		public Type Type;
	}
}
