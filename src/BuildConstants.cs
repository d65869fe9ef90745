/*
 * Holds compile-time build metadata: a version string, release type, platform, architecture and
 * distribution, each chosen from the nested enums, plus a build date made from a fixed tick count.
 */
using System;

public static class BuildConstants {
	public const string version = "1.0.1464.4615";
	public const ReleaseType releaseType = ReleaseType.Main;
	public const Platform platform = Platform.Linux;
	public const Architecture architecture = Architecture.Linux_Universal;
	public const Distribution distribution = Distribution.None;
	public static readonly DateTime buildDate = new DateTime(636843658872566678L);
	
	public enum ReleaseType { None, Main, Demo };
	public enum Platform { None, Linux, OSX, PC };
	public enum Architecture { None, Linux_Universal, OSX_Universal, Windows_x86, Windows_x64 };
	public enum Distribution { None };
}
