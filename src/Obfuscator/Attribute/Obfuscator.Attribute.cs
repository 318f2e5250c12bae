/*
 * Six marker attributes with no members and no behavior of their own. AttributeUsage limits each
 * one to classes, to classes and methods, or to any target.
 */
using System;

namespace Obfuscator.Attribute
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DoNotMakeClassUnDecompileAbleAttribute : System.Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class DoNotObfuscateClassAttribute : System.Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class DoNotObfuscateMethodBodyAttribute : System.Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class DoNotRenameAttribute : System.Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class SharedNameAttribute : System.Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class DoNotUseClassForFakeCodeAttribute : System.Attribute { }
}
