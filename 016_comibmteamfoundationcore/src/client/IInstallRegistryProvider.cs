/*
 * Declares read-only access to an install's registry key and its paths: install root, third-party
 * folder, binaries, Java runtime binaries and help.
 */
using System;

namespace com.ibm.team.foundation.core.client
{
    public interface IInstallRegistryProvider
    {
        String InstallRegKey { get; }

        String InstallPath { get; }

        String ThirdPartyFolderPath { get; }

        String InstallBinPath { get; }

        String JREBinPath { get; }

        String HelpPath { get; }
    }
}
