/*
 * Command-line example that prints the main, sub and full parts of the profile name given as the
 * first argument. It then parses the second argument as an unsigned number and looks it up in
 * DBMappings.EndpointMapping. Both steps run inside a FunctionTraceHelper scope.
 */
using System;
using BRALAZO;

namespace BRALAZO.Example
{
    /// <summary>
    /// Splits a profile name and names an endpoint form factor, e.g. "Game_FPS 3".
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // A wrong argument count prints the usage and returns before the trace scope is
            // entered.
            if (args.Length != 2)
            {
                Console.WriteLine("usage: BRALAZO.Example PROFILE_NAME FORM_FACTOR");
                return;
            }

            using (new FunctionTraceHelper())
            {
                var profile = new ProfNameUtil(args[0]);
                Console.WriteLine("Main name:   " + profile.MainName);
                Console.WriteLine("Sub name:    " + profile.SubName);
                Console.WriteLine("Full name:   " + profile.FullName);

                string formFactor;
                // uint.Parse throws on non-numeric or negative text rather than reaching the
                // not-listed branch; TryGetValue only separates unlisted numbers.
                if (DBMappings.EndpointMapping.TryGetValue(uint.Parse(args[1]), out formFactor))
                    Console.WriteLine("Form factor: " + formFactor);
                else
                    Console.WriteLine("Form factor " + args[1] + " is not listed.");
            }
        }
    }
}
