using System.IO.Hashing;
using System.Linq;
using System.Text;

namespace BelraVex.PVSStudio.CommonTypes;

public static class ErrorInfo
{
	/// <summary>
	/// Stable hash of one source line (CRC-32 of the line without whitespace), stored as CodePrev/CodeCurrent/CodeNext.
	/// </summary>
	public static uint GetHashCodePVS(string line) =>
		Crc32.HashToUInt32(Encoding.UTF8.GetBytes(new string(line.Where(c => !char.IsWhiteSpace(c)).ToArray())));
}
