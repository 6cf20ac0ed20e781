// Stand-in for the RSG dependency-injection library (RSG.Factory): the factory that registers
// attribute-marked types, builds singletons by constructor injection and fills [Dependency] properties.
// Written from the game's callers only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RSG.Factory
{
	// Finds the properties the factory fills on an object.
	public static class DependencyProperties
	{
		// Every public settable [Dependency] property of the type, inherited ones too.
		public static IEnumerable<PropertyInfo> Of(Type type)
		{
			return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(property => property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
				.Where(property => property.IsDefined(typeof(DependencyAttribute), true));
		}
	}

	public class Factory : IFactory
	{
		readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
		readonly Dictionary<Type, Type> singletonTypes = new Dictionary<Type, Type>();
		readonly Dictionary<string, Type> creatableTypes = new Dictionary<string, Type>();

		public Factory()
		{
			AddDependency(typeof(IFactory), this);
		}

		// Registers an instance under a type.
		public void AddDependency(Type type, object instance)
		{
			instances[type] = instance;
		}

		// Registers the assembly's [Singleton]/[LazySingleton] classes under their attribute's type and its
		// [FactoryCreatable] classes under their class name.
		public void AutoRegisterTypes(Assembly assembly)
		{
			foreach (var type in assembly.GetTypes())
			{
				foreach (SingletonAttribute attribute in type.GetCustomAttributes(typeof(SingletonAttribute), false))
				{
					singletonTypes[attribute.DependencyType] = type;
				}
				foreach (LazySingletonAttribute attribute in type.GetCustomAttributes(typeof(LazySingletonAttribute), false))
				{
					singletonTypes[attribute.DependencyType] = type;
				}
				if (type.IsDefined(typeof(FactoryCreatableAttribute), false))
				{
					creatableTypes[type.Name] = type;
				}
			}
		}

		// The instance registered under the type, creating a singleton on first resolve.
		public object ResolveDep(Type type)
		{
			object instance;
			if (instances.TryGetValue(type, out instance))
			{
				return instance;
			}
			Type singletonType;
			if (!singletonTypes.TryGetValue(type, out singletonType))
			{
				throw new ApplicationException("Failed to resolve dependency of type " + type.FullName + ": nothing is registered under it.");
			}
			var constructor = singletonType.GetConstructors()
				.OrderByDescending(c => c.GetParameters().Length)
				.FirstOrDefault();
			if (constructor == null)
			{
				throw new ApplicationException("Failed to create singleton " + singletonType.FullName + " for " + type.FullName + ": it has no public constructor.");
			}
			var arguments = constructor.GetParameters()
				.Select(parameter => ResolveDep(parameter.ParameterType))
				.ToArray();
			instance = Invoke(constructor, arguments);
			instances[type] = instance;
			ResolveDependencies(instance);
			return instance;
		}

		// Fills every public settable [Dependency] property of the object's runtime type.
		public void ResolveDependencies(object obj)
		{
			foreach (var property in DependencyProperties.Of(obj.GetType()))
			{
				property.SetValue(obj, ResolveDep(property.PropertyType), null);
			}
		}

		public T Create<T>(string typeName, params object[] args)
		{
			Type type;
			if (!creatableTypes.TryGetValue(typeName, out type))
			{
				throw new ApplicationException("Failed to create '" + typeName + "': no [FactoryCreatable] type has that name.");
			}
			args = args ?? new object[0];
			var constructor = type.GetConstructors()
				.Where(c => AcceptsLeading(c.GetParameters(), args))
				.OrderByDescending(c => c.GetParameters().Length)
				.FirstOrDefault();
			if (constructor == null)
			{
				throw new ApplicationException("Failed to create '" + typeName + "': no public constructor takes the given arguments first.");
			}
			var arguments = constructor.GetParameters()
				.Select((parameter, i) => i < args.Length ? args[i] : ResolveDep(parameter.ParameterType))
				.ToArray();
			var instance = Invoke(constructor, arguments);
			ResolveDependencies(instance);
			return (T)instance;
		}

		static bool AcceptsLeading(ParameterInfo[] parameters, object[] args)
		{
			if (parameters.Length < args.Length)
			{
				return false;
			}
			for (int i = 0; i < args.Length; i++)
			{
				var parameterType = parameters[i].ParameterType;
				if (args[i] == null ? parameterType.IsValueType : !parameterType.IsInstanceOfType(args[i]))
				{
					return false;
				}
			}
			return true;
		}

		// Calls the constructor, letting an exception it throws through as itself.
		static object Invoke(ConstructorInfo constructor, object[] arguments)
		{
			try
			{
				return constructor.Invoke(arguments);
			}
			catch (TargetInvocationException ex)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}
	}
}
