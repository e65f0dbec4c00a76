// Stand-in for the IDE framework: the component attributes that the IDE reads when it loads the parts.
using System;

namespace PELTELOR.ElreVia.Core.Components
{
	/// <summary>Marks a class as part of the released API.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public sealed class ReleasedClassAttribute : Attribute { }

	/// <summary>Marks an interface as part of the released API.</summary>
	[AttributeUsage(AttributeTargets.Interface)]
	public sealed class ReleasedInterfaceAttribute : Attribute { }

	/// <summary>Marks an enum member as part of the released API.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ReleasedEnumMemberAttribute : Attribute { }

	/// <summary>Marks a delegate as part of the released API.</summary>
	[AttributeUsage(AttributeTargets.Delegate)]
	public sealed class ReleasedDelegateAttribute : Attribute { }

	/// <summary>The type guid under which the IDE finds a class.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class TypeGuidAttribute : Attribute
	{
		public TypeGuidAttribute(string guid) { Guid = new Guid(guid); }

		public Guid Guid { get; }
	}

	/// <summary>The system interface under which the IDE publishes a class.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SystemInterfaceAttribute : Attribute
	{
		public SystemInterfaceAttribute(string interfaceName) { InterfaceName = interfaceName; }

		public string InterfaceName { get; }
	}
}
