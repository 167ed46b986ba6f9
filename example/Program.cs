using System;
using System.Collections.Generic;
using System.Linq;
using ORiN2.ManagedCaoProvBase;

namespace CaoProv.SIEMENS.S7NetPlus.Example
{
    /// <summary>
    /// Does the CAO engine's part: connects the controller with args[0], then takes each further
    /// argument as a variable, "name;option" to read it or "name;option;value" to write and read
    /// it. A value with commas is written as an array of its parts.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                CaoManagedProvController controller = new CaoManagedProvController();
                controller.Connect("S7NetPlus", args[0]);
                Console.WriteLine("VariableNames = " + Format(controller.get_VariableNames("")));
                foreach (string argument in args.Skip(1))
                {
                    string[] parts = argument.Split(new char[] { ';' }, 3);
                    CaoManagedProvVariableBase variable = controller.AddVariable(parts[0], (parts.Length > 1) ? parts[1] : "");
                    if (parts.Length > 2)
                    {
                        variable.Value = parts[2].Contains(",") ? (object)parts[2].Split(',') : parts[2];
                    }
                    Console.WriteLine(parts[0] + " = " + Format(variable.Value));
                }
                controller.Disconnect();
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.GetType().FullName + ": " + e.Message);
                return 1;
            }
        }

        private static string Format(object value)
        {
            Array array = value as Array;
            return (array == null) ? Convert.ToString(value) : string.Join(",", array.Cast<object>());
        }
    }
}
