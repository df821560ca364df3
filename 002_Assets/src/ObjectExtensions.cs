/*
 * Builds a delegate that calls a named non-public instance method on a given object. It emits a
 * small dynamic method that loads its arguments and calls the target, then binds that method to
 * the object as its first argument.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;


public class ObjectExtensions
{
    /// <summary>
    /// Get a delegate to execute a non-public function in an object
    /// </summary>
    /// <param name="ret">Return type</param>
    /// <param name="pars">Parameter types</param>
    /// <param name="obj">Target object</param>
    /// <param name="method">Method to execute</param>
    public static Delegate GetIntruder(Type ret,Type[] pars,object obj,string method)
    {
        if (pars.Length>4) throw new Exception("System.Func<> supports only up to 4 parameters");
        Type[] types=new Type[pars.Length+1];
        // The object's type is the dynamic method's first parameter; CreateDelegate below binds
        // obj to it, so the resulting Func takes only the types in pars.
        types[0]=obj.GetType();
        for (var i=0;i!=pars.Length;++i) types[i+1]=pars[i];
        DynamicMethod m=new DynamicMethod("Intrude",ret,types,obj.GetType());
        ILGenerator gen=m.GetILGenerator();
        for (var i=0;i!=types.Length;++i) gen.Emit(OpCodes.Ldarg_S,(byte)i);
        // Only the name and the non-public instance binding flags select the method; the parameter
        // types are not used in this lookup.
        MethodInfo met=obj.GetType().GetMethod(method,BindingFlags.NonPublic|BindingFlags.Instance);
        gen.Emit(OpCodes.Call,met);
        gen.Emit(OpCodes.Ret);
        Type delType=null;
        switch (pars.Length)
        {
            case  0: delType=typeof(Func<>).MakeGenericType(new Type[]{        ret});break;
            case  1: delType=typeof(Func<,>).MakeGenericType(new Type[]{pars[0],                                   ret});break;
            case  2: delType=typeof(Func<,,>).MakeGenericType(new Type[]{pars[0],pars[1],                            ret});break;
            case  3: delType=typeof(Func<,,,>).MakeGenericType(new Type[]{pars[0],pars[1],pars[2],                       ret});break;
            case  4: delType=typeof(Func<,,,,>).MakeGenericType(new Type[]{pars[0],pars[1],pars[2],pars[3],                          ret});break;
        }
        return m.CreateDelegate(delType,obj);
    }
}
