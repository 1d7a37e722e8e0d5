/*
 * Builds controller types at run time in a dynamic assembly. For a controller name, it finds every
 * class in the configured assemblies marked as an action container for that name or for "shared".
 * It then emits a subclass of the given base controller with one method per public instance method
 * of those classes. Each emitted action resolves the container's constructor arguments through the
 * controller's ResolveType, constructs the container, registers it with RegisterContainer and then
 * forwards the call with its own arguments. Built types are cached per builder, and a static
 * counter keeps assembly, module and type names distinct across builders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Reflection;
using System.Web.Mvc;
using System.Linq.Expressions;
using System.Dynamic;

namespace MvcEx.Controllers
{
  /// <summary>
  /// Resolves an object for a type; the emitted public constructor passes one on to the
  /// MvcExController base constructor.
  /// </summary>
  public interface IIocContainer
  {
    object GetInstance(Type t);
  }

  public interface IMvcExControllerBuilder
  {
    Type GetControllerType(string controllerName, Type baseControllerType);
    Type GetControllerType(string controllerName);
  }

  public class MvcExControllerBuilder : IMvcExControllerBuilder
  {
    /// <summary>
    /// Shared by every builder in the process and incremented only under sCurrentIndexLock, so each
    /// number is handed out once.
    /// </summary>
    private static int sCurrentIndex = 0;
    private static readonly object sCurrentIndexLock = new object();
    private Assembly[] mAssemblies;
    private AssemblyBuilder mAssemblyBuilder;
    private ModuleBuilder mModuleBuilder;
    private string mIdentifier;

    private static int GetBuilderIndex()
    {
      lock (sCurrentIndexLock)
      {
        return sCurrentIndex++;
      }
    }

    /// <summary>
    /// Takes a snapshot of the configured assemblies and creates one dynamic assembly with one
    /// module, in which every controller type of this builder is defined. With identifier "X" and
    /// counter value 4, the names are DynamicControllerAssemblyX4 and DynamicControllerModuleX4.
    /// </summary>
    public MvcExControllerBuilder(MvcExControllerBuilderConfiguration configuration)
    {
      mAssemblies = configuration.Assemblies;
      mIdentifier = configuration.BuilderIdentifier;
      int builderIndex = GetBuilderIndex();
      this.mAssemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(String.Format("DynamicControllerAssembly{0}{1}",
        this.mIdentifier, builderIndex)), AssemblyBuilderAccess.RunAndSave);
      this.mModuleBuilder = this.mAssemblyBuilder.DefineDynamicModule(String.Format("DynamicControllerModule{0}{1}",
        this.mIdentifier, builderIndex));
    }

    /// <summary>
    /// Built types are cached by controller name plus base type; lookups and builds take a lock on
    /// the dictionary, as concurrent requests share it.
    /// </summary>
    private Dictionary<string, Type> mControllerTypes = new Dictionary<string, Type>();

    public Type GetControllerType(string controllerName)
    {
      return GetControllerType(controllerName, typeof(MvcExController));
    }

    public Type GetControllerType(string controllerName, Type baseControllerType)
    {
      // The name and the base type's full name are joined without a separator, so "Home" with base
      // type My.Base gives the key "HomeMy.Base".
      string key = String.Format("{0}{1}", controllerName, baseControllerType.FullName);
      Type type = null;
      // Building inside the lock means concurrent requests for one key build it once. A null
      // result, returned when no container matches, is stored as well, so later calls return null
      // without searching again.
      lock (mControllerTypes)
      {
        if (!mControllerTypes.TryGetValue(key, out type))
        {
          type = CreateType(controllerName, baseControllerType);
          mControllerTypes[key] = type;
        }
      }
      return type;
    }

    private Type CreateType(string controllerName, Type baseControllerType)
    {
      int builderIndex = GetBuilderIndex();
      // A fresh counter value keeps names from colliding in the module: controller "Home" with
      // counter 7 becomes "Home7Controller".
      TypeBuilder controllerType = this.mModuleBuilder.DefineType(String.Format("{0}{1}Controller", controllerName, builderIndex));

      controllerType.SetParent(baseControllerType);
      //from all available assemblies we now need to
      // find every type marked with MvcExActionContainer attribute
      // all those types need to be treated as providers of actions for controller
      CreateConstructors(controllerType);
      var actionContainers = FindControllerActionContainers(controllerName);
      // With no container found, the TypeBuilder is left incomplete and the caller gets null.
      if (actionContainers.Length == 0)
        return null;
      // The container found last is taken first, and a signature defined already (such as the
      // inherited ToString of a second container) is not defined again.
      actionContainers = actionContainers.Reverse().ToArray();
      HashSet<string> definedMethods = new HashSet<string>();
      foreach (Type actionContainer in actionContainers)
      {
        // Inherited public methods such as GetType and Equals are included and are defined as
        // actions too.
        MethodInfo[] methods = actionContainer.GetMethods(BindingFlags.Public | BindingFlags.Instance);

        foreach (MethodInfo method in methods)
        {
          // The key is the signature text (return type, name and parameter types), so overloads
          // both get defined while a repeated signature is skipped.
          if (definedMethods.Add(method.ToString()))
            CreateMethodOnDynamicController(controllerType, method);
        }
      }
      // Completes the type; nothing more can be added to controllerType after this.
      return controllerType.CreateType();
    }

    /// <summary>
    /// Defines two public constructors: one that takes IIocContainer and passes it to
    /// MvcExController's matching constructor, and a parameterless one that calls the parent's
    /// parameterless constructor.
    /// </summary>
    private void CreateConstructors(TypeBuilder controllerType)
    {
      //Public ctor
      var defaultCtor = controllerType.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new Type[] { typeof(IIocContainer) });
      ConstructorInfo baseCtor = typeof(MvcExController).GetConstructor(new Type[] { typeof(IIocContainer) });
      var ilGenerator = defaultCtor.GetILGenerator();
      ilGenerator.Emit(OpCodes.Ldarg_0);
      // Argument 0 is the instance being built; argument 1 is the IIocContainer.
      ilGenerator.Emit(OpCodes.Ldarg, 1);
      ilGenerator.Emit(OpCodes.Call, baseCtor);
      ilGenerator.Emit(OpCodes.Ret);
      controllerType.DefineDefaultConstructor(MethodAttributes.Public);
    }

    /// <summary>
    /// Method creates new method on container controller 
    /// </summary>
    /// <param name="controllerType"></param>
    /// <param name="methodInfo"></param>
    private void CreateMethodOnDynamicController(TypeBuilder controllerType, MethodInfo methodInfo)
    {
      List<Type> methodParameterTypes = new List<Type>();
      ParameterInfo[] methodParameters = methodInfo.GetParameters();
      foreach (ParameterInfo parameter in methodParameters)
      {
        methodParameterTypes.Add(parameter.ParameterType);
      }
      // The container the method was found on, not the type that declares an inherited method, is
      // built through its public constructor with the fewest parameters. Single throws if the type
      // has no public constructor.
      var containerCtor = methodInfo.ReflectedType.GetConstructors().OrderBy(x => x.GetParameters().Length).Take(1).Single();
      var registerContainerMI = typeof(MvcExController).GetMethod("RegisterContainer", BindingFlags.Instance | BindingFlags.Public);
      // The action keeps the source method's name, return type and parameter types, so it offers
      // the same signature to the MVC pipeline.
      MethodBuilder methodBuilder = controllerType.DefineMethod(methodInfo.Name, MethodAttributes.Public, CallingConventions.HasThis,
        methodInfo.ReturnType, methodParameterTypes.ToArray());
      //copy method parameters names for auto binding
      for (int i = 1; i <= methodParameters.Length; i++)
      {
        // Parameter positions start at 1 because position 0 stands for the return value.
        methodBuilder.DefineParameter(i, ParameterAttributes.In, methodParameters[i - 1].Name);
      }
      //copy attributed for correct processing by the pipeline, for example http methods
      CopyActionMethodAttributes(methodInfo, methodBuilder);
      ILGenerator ilGenerator = methodBuilder.GetILGenerator();
      var containerLocal = ilGenerator.DeclareLocal(typeof(MvcExActionContainer));
      List<LocalBuilder> requiredLocals = new List<LocalBuilder>();
      // This one local is reused for every constructor parameter, while each resolved value gets
      // its own local.
      LocalBuilder typeToResolveLocal = ilGenerator.DeclareLocal(typeof(Type));
      // For each constructor parameter, the emitted code runs
      // this.ResolveType(Type.GetType(assembly-qualified name)) and stores the result; a
      // parameterless constructor emits nothing here.
      foreach (var param in containerCtor.GetParameters())
      {
        var paramlocal = ilGenerator.DeclareLocal(param.ParameterType);
        var resolveTypeMethod = typeof(MvcExController).GetMethod("ResolveType", BindingFlags.Instance | BindingFlags.NonPublic);
        var getTypeMethod = typeof(Type).GetMethod("GetType", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof(string) }, null);
        ilGenerator.Emit(OpCodes.Ldstr, param.ParameterType.AssemblyQualifiedName);
        ilGenerator.Emit(OpCodes.Call, getTypeMethod);
        ilGenerator.Emit(OpCodes.Stloc, typeToResolveLocal.LocalIndex);
        ilGenerator.Emit(OpCodes.Ldarg_0);
        ilGenerator.Emit(OpCodes.Ldloc, typeToResolveLocal.LocalIndex);
        ilGenerator.Emit(OpCodes.Callvirt, resolveTypeMethod);
        ilGenerator.Emit(OpCodes.Stloc, paramlocal.LocalIndex);
        requiredLocals.Add(paramlocal);
      }
      //little bit dirty but fast)
      foreach (var loc in requiredLocals)
        ilGenerator.Emit(OpCodes.Ldloc, loc.LocalIndex);
      ilGenerator.Emit(OpCodes.Newobj, containerCtor);
      ilGenerator.Emit(OpCodes.Stloc, containerLocal);
      ilGenerator.Emit(OpCodes.Ldarg_0); //load this
      ilGenerator.Emit(OpCodes.Ldloc, containerLocal.LocalIndex);
      // The new container is handed to the controller's RegisterContainer before the action runs.
      ilGenerator.Emit(OpCodes.Callvirt, registerContainerMI);
      // The container is pushed first, then arguments 1..n, so Index(int id) becomes
      // container.Index(id), and its result is returned unchanged.
      ilGenerator.Emit(OpCodes.Ldloc, containerLocal.LocalIndex);
      for (int i = 0; i < methodParameterTypes.Count; i++)
      {
        ilGenerator.Emit(OpCodes.Ldarg, i + 1);
      }
      ilGenerator.Emit(OpCodes.Callvirt, methodInfo);
      ilGenerator.Emit(OpCodes.Ret);
    }

    /// <summary>
    /// Each attribute on the source method, inherited ones included, is re-created on the emitted
    /// method. AcceptVerbs and ValidateInput are matched by exact type and rebuilt from their
    /// constructor arguments. Any other type, including subclasses of those two, goes through
    /// property mapping.
    /// </summary>
    private void CopyActionMethodAttributes(MethodInfo methodInfo, MethodBuilder methodBuilder)
    {
      var attributes = methodInfo.GetCustomAttributes(true);
      foreach (var attr in attributes)
      {
        Type attrType = attr.GetType();
        CustomAttributeBuilder newAttrBuilder = null;
        if (attrType == typeof(AcceptVerbsAttribute))
        {
          newAttrBuilder = CopyAcceptVerbsAttribute(attr, attrType);
        }
        else if (attrType == typeof(ValidateInputAttribute))
        {
          newAttrBuilder = CopyValidateInputAttribute(attr, attrType);
        }
        else
        {
          newAttrBuilder = CopyDefaultAttributeByPropertyMapping(methodInfo, attr, attrType);
        }
        methodBuilder.SetCustomAttribute(newAttrBuilder);
      }
    }

    private CustomAttributeBuilder CopyValidateInputAttribute(object attribute, Type attributeType)
    {
      var ctor = attributeType.GetConstructor(new Type[] { typeof(bool) });
      var validate = attribute as ValidateInputAttribute;
      bool enable = validate.EnableValidation;
      return new CustomAttributeBuilder(ctor, new object[] { enable });
    }

    private CustomAttributeBuilder CopyAcceptVerbsAttribute(object attribute, Type attributeType)
    {
      var ctor = attributeType.GetConstructor(new Type[] { typeof(string[]) });
      var acceptVerbs = attribute as AcceptVerbsAttribute;
      // The verbs are copied into a new string array to serve as the constructor argument.
      string[] values = acceptVerbs.Verbs.ToArray();
      return new CustomAttributeBuilder(ctor, new object[] { values });
    }

    /// <summary>
    /// Rebuilds the attribute through its parameterless constructor, or else through the constructor
    /// and arguments it was declared with, and then sets every public writable property.
    /// </summary>
    private CustomAttributeBuilder CopyDefaultAttributeByPropertyMapping(MethodInfo methodInfo, object attribute, Type attributeType)
    {
      ConstructorInfo ctor = attributeType.GetConstructor(Type.EmptyTypes);
      object[] ctorArgs = new object[] { };
      if (ctor == null)
      {
        // CustomAttributeData supplies the constructor and arguments as written on the method;
        // First takes the earliest declared attribute of exactly this type.
        CustomAttributeData declared = CustomAttributeData.GetCustomAttributes(methodInfo).First(x => x.Constructor.DeclaringType == attributeType);
        ctor = declared.Constructor;
        ctorArgs = declared.ConstructorArguments.Select(x => x.Value).ToArray();
      }
      // Only writable public instance properties are passed, because CustomAttributeBuilder can
      // set only those; read-only ones such as TypeId are left out.
      var properties = attribute.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(x => x.CanWrite).ToArray();
      object[] values = new object[properties.Length];
      for (int i = 0; i < values.Length; i++)
      {
        PropertyInfo p = properties[i];
        values[i] = p.GetValue(attribute, null);
      }
      return new CustomAttributeBuilder(ctor, ctorArgs, properties, values);
    }

    /// <summary>
    /// Goes through the assemblies in registration order and collects each type whose
    /// MvcExActionContainer attribute, inherited ones counting, names controllerName or "shared",
    /// ignoring case.
    /// </summary>
    private Type[] FindControllerActionContainers(string controllerName)
    {
      List<Type> ret = new List<Type>();
      foreach (var assembly in mAssemblies)
      {
        Type[] types = assembly.GetTypes();
        var foundTypes = types.Where(type => type.GetCustomAttributes(typeof(MvcExActionContainerAttribute), true)
            .Where(attr => String.Compare(((MvcExActionContainerAttribute)attr).ControllerName, controllerName, true) == 0 ||
                            String.Compare(((MvcExActionContainerAttribute)attr).ControllerName, "shared", true) == 0 ).Count() > 0);
        ret.AddRange(foundTypes);
      }
      return ret.ToArray();
    }


  }
}
