/*
 * Contract for reading the app's version, version name and build as strings.
 */
using System;

namespace ELBEREN.Contracts
{
    public interface IAppVersion
    {
        String GetVersion();
        String GetVersionName();
        String GetBuild();
    }
}
