/*
 * Builds a plain-text report of OS, runtime, memory, culture and input-language settings. The
 * report is grouped in four sections, each under a banner drawn by AppendHeader.
 */
using Microsoft.VisualBasic.Devices;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace SupportPackage.Helpers
{
    public static class SystemInfoHelper
    {
        public static string Create()
        {
            StringBuilder sb = new StringBuilder();

            AppendHeader(sb, "System.Environment");
            // Each line is "Name: value", using the value's default string form.
            sb.AppendLine("Is64BitOperatingSystem: " + Environment.Is64BitOperatingSystem);
            sb.AppendLine("Is64BitProcess: " + Environment.Is64BitProcess);
            sb.AppendLine("OSVersion.Platform: " + Environment.OSVersion.Platform);
            sb.AppendLine("OSVersion.ServicePack: " + Environment.OSVersion.ServicePack);
            sb.AppendLine("OSVersion.Version: " + Environment.OSVersion.Version);
            sb.AppendLine("ProcessorCount: " + Environment.ProcessorCount);
            sb.AppendLine("Version: " + Environment.Version);

            AppendHeader(sb, "Microsoft.VisualBasic.Devices.ComputerInfo");
            ComputerInfo info = new ComputerInfo();
            // ComputerInfo reports memory sizes in bytes.
            sb.AppendLine("AvailablePhysicalMemory: " + info.AvailablePhysicalMemory);
            sb.AppendLine("AvailableVirtualMemory: " + info.AvailableVirtualMemory);
            sb.AppendLine("InstalledUICulture: " + info.InstalledUICulture);
            sb.AppendLine("OSFullName: " + info.OSFullName);
            sb.AppendLine("OSPlatform: " + info.OSPlatform);
            sb.AppendLine("OSVersion: " + info.OSVersion);
            sb.AppendLine("TotalPhysicalMemory: " + info.TotalPhysicalMemory);
            sb.AppendLine("TotalVirtualMemory: " + info.TotalVirtualMemory);

            AppendHeader(sb, "System.Globalization.CultureInfo");
            sb.AppendLine("CurrentCulture: " + System.Globalization.CultureInfo.CurrentCulture);
            sb.AppendLine("CurrentUICulture: " + System.Globalization.CultureInfo.CurrentUICulture);
            sb.AppendLine("InstalledUICulture: " + System.Globalization.CultureInfo.InstalledUICulture);

            AppendHeader(sb, "System.Windows.Forms.InputLanguage");
            // A culture prints as its name, e.g. "en-US".
            sb.AppendLine("CurrentInputLanguage: " + InputLanguage.CurrentInputLanguage.Culture);
            sb.AppendLine("DefaultInputLanguage: " + InputLanguage.DefaultInputLanguage.Culture);
            // All installed languages are joined on one line, e.g. "en-US; de-DE".
            sb.AppendLine("InstalledInputLanguages: " + string.Join("; ", InputLanguage.InstalledInputLanguages.Cast<InputLanguage>().Select(p => p.Culture)));

            return sb.ToString();
        }

        private static void AppendHeader(StringBuilder sb, string header)
        {
            int lineWidth = 80;
            // This is the number of dashes left to pad after the header and its two spaces;
            // "System.Environment" has 18 characters, which leaves 60, split 30 and 30.
            int length = lineWidth - header.Length - 2;

            var lines = new StringBuilder();
            for (int i = 0; i < lineWidth; i++)
            {
                lines.Append('-');
            }
            lines.AppendLine();

            // Taking the floor on the left and the ceiling on the right puts an odd leftover dash
            // on the right: a 5-character header leaves 73, split 36 and 37. For headers over 78
            // characters no dashes are added, and the line runs past 80.
            for (int i = 0; i < Math.Floor(length / 2.0); i++)
            {
                lines.Append('-');
            }
            lines.Append(" " + header + " ");

            for (int i = 0; i < Math.Ceiling(length / 2.0); i++)
            {
                lines.Append('-');
            }
            lines.AppendLine();

            for (int i = 0; i < lineWidth; i++)
            {
                lines.Append('-');
            }
            lines.AppendLine();

            sb.Append(lines);
        }
    }
}
