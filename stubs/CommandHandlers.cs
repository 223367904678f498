// Stand-in for the Opencoding debug console's command system: static methods marked
// [CommandHandler] are registered by name and run from a typed line such as "SetTimeScale 0.5".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Opencoding.CommandHandlerSystem
{
    /// <summary>
    /// Registers static methods marked with this attribute under their names, matched without
    /// regard to case. It runs a typed line by splitting it on spaces, requires the exact argument
    /// count, and converts each word to string, int, float or bool with the invariant culture. No
    /// other parameter type converts. The registry empties on Engine.Restarting.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandHandlerAttribute : Attribute
    {
        public string Description { get; set; }
    }

    public static class CommandHandlers
    {
        static readonly Dictionary<string, MethodInfo> _commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

        static CommandHandlers()
        {
            Engine.Restarting += () => _commands.Clear();
        }

        /// <summary>
        /// Registers the type's static methods (public or not) that carry [CommandHandler].
        /// </summary>
        public static void RegisterCommandHandlers(Type type)
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (method.IsDefined(typeof(CommandHandlerAttribute), false))
                {
                    _commands[method.Name] = method;
                }
            }
        }

        /// <summary>
        /// Runs "Name arg1 arg2 ...": the arguments are converted to the parameters' types. A bad
        /// line is reported and runs nothing; an exception in the command is printed.
        /// </summary>
        public static void Execute(string line)
        {
            string[] words = (line ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Console.WriteLine("[console] > " + line);
            if (words.Length == 0)
            {
                return;
            }
            if (!_commands.TryGetValue(words[0], out MethodInfo method))
            {
                Console.WriteLine("[console] unknown command " + words[0]);
                return;
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            bool ok = words.Length - 1 == parameters.Length;
            for (int i = 0; ok && i < parameters.Length; i++)
            {
                ok = TryConvert(words[i + 1], parameters[i].ParameterType, out args[i]);
            }
            if (!ok)
            {
                string expected = parameters.Length == 0 ? "no arguments" : string.Join(", ", parameters.Select(p => TypeName(p.ParameterType) + " " + p.Name));
                Console.WriteLine("[console] bad arguments for " + method.Name + ": " + expected);
                return;
            }
            try
            {
                method.Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static bool TryConvert(string word, Type type, out object value)
        {
            value = null;
            if (type == typeof(string))
            {
                value = word;
            }
            else if (type == typeof(int) && int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
            {
                value = i;
            }
            else if (type == typeof(float) && float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
            {
                value = f;
            }
            else if (type == typeof(bool) && bool.TryParse(word, out bool b))
            {
                value = b;
            }
            return value != null;
        }

        static string TypeName(Type type)
        {
            return type == typeof(int) ? "int" : type == typeof(float) ? "float" : type == typeof(bool) ? "bool" : type == typeof(string) ? "string" : type.Name;
        }
    }
}
