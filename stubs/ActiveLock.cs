// Stand-in for the ActiveLock licensing library, which cannot be had here. It keeps and checks no licence:
// Acquire always refuses, with its reason, and no key, setting or date makes it accept.
namespace ActiveLock
{
	public class LicenceLock
	{
		public string SoftwareName;
		public string SoftwareVersion;

		/// <summary>Asks for the software's licence. Always false: this stand-in has none to give.</summary>
		public bool Acquire(out string reason)
		{
			reason = "No licence for " + this.SoftwareName + " " + this.SoftwareVersion
				+ " was found: this build's stand-in for ActiveLock grants none.";
			return false;
		}
	}
}
