// Stand-in for a jailbreak/root-detection plugin's static entry point: it answers for this machine,
// which is not a jailbroken or rooted phone.
public static class JailbreakRootingDetector
{
	public static bool isJailbreakRooting() { return false; }
}
