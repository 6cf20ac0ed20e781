// Stand-in for the RSG dependency-injection library (RSG.Factory): the attributes the game marks its
// types and properties with. Written from the game's callers only.
using System;

namespace RSG
{
	// Marks a public settable property that the factory fills by its type.
	[AttributeUsage(AttributeTargets.Property)]
	public class DependencyAttribute : Attribute
	{
	}

	// Registers the class under the given type; one instance, created on first resolve.
	[AttributeUsage(AttributeTargets.Class)]
	public class SingletonAttribute : Attribute
	{
		public SingletonAttribute(Type dependencyType)
		{
			DependencyType = dependencyType;
		}

		public Type DependencyType { get; private set; }
	}

	// Registers the class under the given type; one instance, created on first resolve.
	[AttributeUsage(AttributeTargets.Class)]
	public class LazySingletonAttribute : Attribute
	{
		public LazySingletonAttribute(Type dependencyType)
		{
			DependencyType = dependencyType;
		}

		public Type DependencyType { get; private set; }
	}

	// Lets IFactory.Create build the class by its class name.
	[AttributeUsage(AttributeTargets.Class)]
	public class FactoryCreatableAttribute : Attribute
	{
		public FactoryCreatableAttribute()
		{
		}
	}

	public interface IFactory
	{
		// Builds the [FactoryCreatable] type named typeName: args fill the leading constructor parameters,
		// the rest are resolved by type.
		T Create<T>(string typeName, params object[] args);
	}
}
