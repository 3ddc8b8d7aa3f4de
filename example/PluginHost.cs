/*
 * Finds command and LISP entry points in plug-in assemblies by reflection and keeps them in name
 * tables that ignore case. It also creates and initializes every concrete extension application
 * once. Run then sends each typed line to one of those tables, so Load must come first. Terminate
 * closes the applications in the order they were loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Example
{
    /// <summary>
    /// Does the host's part: loads plug-ins and runs the command or LISP function that a typed line names.
    /// </summary>
    public class PluginHost
    {
        /// <summary>
        /// Keyed by GlobalName; because the indexer assigns, a later method with the same name, in
        /// any case, replaces an earlier one.
        /// </summary>
        private readonly Dictionary<string, MethodInfo> _commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, MethodInfo> _lispFunctions = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly List<IExtensionApplication> _applications = new List<IExtensionApplication>();

        public void Load(params Assembly[] plugins)
        {
            foreach (Assembly plugin in plugins)
            {
                Type[] types;
                try
                {
                    types = plugin.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    // The exception's Types array holds null for each type that failed to load, so
                    // keeping the rest still registers what a partly loadable plug-in offers.
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                {
                    try
                    {
                        // GetMethods returns public methods only, static and inherited ones
                        // included.
                        foreach (MethodInfo method in type.GetMethods())
                        {
                            method.GetCustomAttributes<CommandMethodAttribute>().ToList().ForEach(a => _commands[a.GlobalName] = method);
                            method.GetCustomAttributes<LispFunctionAttribute>().ToList().ForEach(a => _lispFunctions[a.GlobalName] = method);
                        }
                        // Abstract types are skipped because Activator cannot create them;
                        // CreateInstance also needs a public parameterless constructor.
                        if (typeof(IExtensionApplication).IsAssignableFrom(type) && !type.IsAbstract)
                        {
                            var application = (IExtensionApplication)Activator.CreateInstance(type);
                            application.Initialize();
                            _applications.Add(application);
                        }
                    }
                    catch (System.Exception e) when (e is TypeLoadException || e is FileNotFoundException)
                    {
                        // Types built on WPF don't load under Mono; the rest still do.
                    }
                }
            }
        }

        /// <summary>
        /// "(name arg ...)" calls a LISP function with text arguments and prints what it returns;
        /// any other line runs the command of that name. An error of the call is printed, not thrown.
        /// </summary>
        public void Run(string line)
        {
            line = line.Trim();
            bool isLisp = line.StartsWith("(") && line.EndsWith(")");
            // For "(add 1  2)" the parentheses are cut off, giving "add 1  2", and
            // RemoveEmptyEntries turns the double space into nothing, so words is ["add", "1",
            // "2"]; "()" or a blank line leaves no words and returns below.
            string[] words = (isLisp ? line.Substring(1, line.Length - 2) : line).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            MethodInfo method;
            if (words.Length == 0)
            {
                return;
            }
            if (!(isLisp ? _lispFunctions : _commands).TryGetValue(words[0], out method))
            {
                Console.WriteLine("Unknown " + (isLisp ? "function: " : "command: ") + words[0]);
                return;
            }
            // Every argument goes in as a Text value, so a typed 5 reaches the function as the
            // string "5".
            var args = new ResultBuffer(words.Skip(1).Select(w => new TypedValue((int)LispDataType.Text, w)).ToArray());
            try
            {
                // A fresh instance of the declaring type is made for every call, so instance
                // fields do not carry over between calls. Methods without parameters get null; all
                // others get the one ResultBuffer.
                object result = method.Invoke(Activator.CreateInstance(method.DeclaringType),
                    method.GetParameters().Length == 0 ? null : new object[] { args });
                // A command prints an empty line; a LISP result that is not a ResultBuffer prints
                // as nil.
                Console.WriteLine(isLisp ? Format(result as ResultBuffer) : "");
            }
            catch (TargetInvocationException e)
            {
                // Only exceptions thrown inside the invoked method arrive wrapped this way; the
                // message shown is the inner one.
                Console.WriteLine("Error: " + e.InnerException.Message);
            }
        }

        public void Terminate()
        {
            _applications.ForEach(a => a.Terminate());
        }

        /// <summary>
        /// Each value goes through Convert.ToString, so a buffer holding "1" and 2.5 prints as (1
        /// 2.5).
        /// </summary>
        private static string Format(ResultBuffer result)
        {
            if (result == null)
            {
                return "nil";
            }
            var values = new List<string>();
            foreach (TypedValue value in result)
            {
                values.Add(Convert.ToString(value.Value));
            }
            return "(" + string.Join(" ", values) + ")";
        }
    }
}
