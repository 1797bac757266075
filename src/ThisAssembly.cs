/*
 * Holds assembly metadata as compile-time string constants, so code can read build details without
 * reflection.
 */
using System.Resources;

internal sealed class ThisAssembly {
    /// <summary>
    /// Stored as the text "False" rather than a bool, so callers must compare strings.
    /// </summary>
    internal const string AllowPartiallyTrustedCallers = "False";
    internal const string AssemblyCompany = "Quabenor";
    internal const string AssemblyConfiguration = "Release";
    internal const string AssemblyCopyright = "Copyright © 2021 Quabenor. All rights reserved.";
    internal const string AssemblyDescription = "Quabenor 121.04.19518 rc210416 5c0bc59ef75";
    internal const string AssemblyVersion = "121.04.19518";
    internal const string AssemblyFileVersion = "121.04.19518";
    internal const string AssemblyInformationalVersion = "121.04.19518";
    internal const string AssemblyProduct = "Quabenor";
    internal const string AssemblyTitle = "Quabenor.Outlook.AddIn";

    /// <summary>
    /// A private constructor keeps the sealed class from being instantiated; it only carries
    /// constants.
    /// </summary>
    private ThisAssembly() {
    }
}
