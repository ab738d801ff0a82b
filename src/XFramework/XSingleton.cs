/*
 * Generic lazy singleton base. The first read of Instance builds T through its non-public
 * parameterless constructor via reflection and sets isActive.
 */
using System;
using System.Reflection;

namespace XFramework
{
    public abstract class XSingleton<T>
        where T : XSingleton<T>
    {
        protected static T instance;

        /// <summary>
        /// Empty virtual hook; Instance itself never calls it.
        /// </summary>
        public virtual void Create() { }

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    isActive = true;

                    // Only non-public constructors are searched, so a T with only a public ctor()
                    // makes Instance throw.
                    ConstructorInfo[] ctors = typeof(T).GetConstructors(
                        BindingFlags.NonPublic | BindingFlags.Instance);

                    ConstructorInfo ctor = Array.Find(ctors,
                        c => c.GetParameters().Length == 0); // ctor()

                    if (ctor == null)
                    {
                        throw new Exception("Non-public ctor() not found!");
                    }

                    instance = ctor.Invoke(null) as T;
                }

                return instance;
            }
        }

        public static bool isActive = false;

        protected XSingleton() { }
    }
}
