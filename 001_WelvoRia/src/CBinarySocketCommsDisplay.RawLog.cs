using System.IO;

public partial class CBinarySocketCommsDisplay
{
	/// <summary>
	/// Appends received binary data to "&lt;text log name&gt;.bin" while logging; that file is the
	/// recording CreateIndividualElementFilesFromMaster splits when logging stops.
	/// </summary>
	private void LogRawData(byte[] data)
	{
		if (!m_bLogToFile.Checked || m_StreamWriter == null || data == null)
			return;
		if (!m_bBinaryfileopen)
		{
			m_szLastBinaryFile = Path.ChangeExtension(m_FileName.Text, ".bin");
			m_FileStreamBinary = new FileStream(m_szLastBinaryFile, FileMode.Append);
			m_bBinaryfileopen = true;
		}
		m_FileStreamBinary.Write(data, 0, data.Length);
	}
}
