// Calls 007's Windows jobs under Mono, whose registry stands in for Windows': per-product values
// (RegistryBusiness), the search of installed software (Shared.IsFoundOnRegUninstall) on
// Uninstall entries this program writes, and the base settings file (Shared.GetBaseSettings).
// Prints each result and exits with the number of wrong ones.
using System;
using System.IO;
using Microsoft.Win32;
using ZENRILIO.Base;
using ZENRILIO.Business;
using ZENRILIO.Constants;
using ZENRILIO.Generics;

namespace ZENRILIO.Example
{
    static class Program
    {
        static int wrong, checks;

        static void Check(string job, object expected, object actual)
        {
            var ok = Equals(expected, actual);
            checks++;
            wrong += ok ? 0 : 1;
            Console.WriteLine($"{(ok ? "ok  " : "WRONG")} {job}: {actual}{(ok ? "" : $" (expected {expected})")}");
        }

        static int Main()
        {
            var product = ProductConstants.ProductZALMEZO;
            Check("RegistryBusiness.SetValue", (true, "/opt/zalmezo"), RegistryBusiness.Instance.SetValue(product, "InstallPath", "/opt/zalmezo"));
            Check("RegistryBusiness.GetValue", (true, "/opt/zalmezo"), RegistryBusiness.Instance.GetValue(product, "InstallPath"));
            Check("RegistryBusiness.GetValue of a missing value", (true, "none"), RegistryBusiness.Instance.GetValue(product, "NoSuchValue", "none"));

            const string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            using (var machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                foreach (var (key, name, version) in new[] { ("ZalmezoExampleSuite", "ZALMEZO Example Suite", "1.2.3"), ("ZalmezoExampleTools", "ZALMEZO Example Tools", "2.0.0"),
                             ("ZalmezoExampleAgent31", "ZALMEZO Example Agent", "3.1.0"), ("ZalmezoExampleAgent30", "ZALMEZO Example Agent", "3.0.200") })
                {
                    using (var entry = machine.CreateSubKey(uninstall + key))
                    {
                        entry.SetValue("DisplayName", name);
                        entry.SetValue("DisplayVersion", version);
                    }
                }
            }

            var shared = Singleton<Shared>.Instance;
            foreach (var (search, expected) in new[] { ("ZALMEZO", "ZALMEZO Example Suite"), ("Too%", "ZALMEZO Example Tools"), ("%ite", "ZALMEZO Example Suite"),
                         ("%xamp%", "ZALMEZO Example Suite"), ("ZALMEZO ~Suite", "ZALMEZO Example Tools"), ("NoSuchProduct", null) })
            {
                var (found, item) = shared.IsFoundOnRegUninstall(search);
                Check($"Shared.IsFoundOnRegUninstall(\"{search}\")", expected, found ? item.DisplayName : null);
            }

            // The oldest version, whatever the size of its parts.
            Check("Shared.IsFoundOnRegUninstall(\"Agent\")", "3.0.200", shared.IsFoundOnRegUninstall("Agent").item?.DisplayVersion);

            var settings = Path.Combine(PathConstants.AppPath, FileConstants.BaseSettingsFileName);
            File.WriteAllText(settings, "{\"SiteName\":\"Example Site\",\"Company\":\"Example Company\"}");
            var read = shared.GetBaseSettings();
            Check("Shared.GetBaseSettings", ("Example Site", "Example Company"), (read.AppName, read.Company));
            File.Delete(settings);
            Check("Shared.GetBaseSettings without the file", null, shared.GetBaseSettings().Company);

            Console.WriteLine($"{checks - wrong} passed, {wrong} failed");
            return wrong;
        }
    }
}
