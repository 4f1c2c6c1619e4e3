// Does the host's part: calls the function of Authen.dll named by the first argument, by name,
// with the other arguments, against the stand-ins in stubs/, and prints what it returns.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
namespace Authen {
    static class Program {
        static void Main(string[] args) {
            StandIns.Start();
            MethodInfo function = Type.GetType("Authen.Test, Authen").GetMethod(args[0], BindingFlags.Public | BindingFlags.Static);
            object[] values = function.GetParameters().Select((p, i) => Convert.ChangeType(args[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            Console.WriteLine(function.Invoke(null, values));
        }
    }
}
