using System;
using System.Runtime.InteropServices;
using System.Threading;
using Ixmebex.Communication;

namespace Bootloader
{
	/// <summary>
	/// Imitates the loader's timing and reporting with no device; only slot 0 exists, and a slot of
	/// -1 means erased.
	/// </summary>
	public abstract class SimulationBootloader : Bootloader_Base
	{
		private string m_applicationName;
		private int m_applicationSize;
		private int m_applicationCrc;
		private int m_applicationSlot;
		private int m_downloadBaudRate;

		////////////////////////////////////////////////////////////////
		// CTORs/DTORs
		////////////////////////////////////////////////////////////////

		public SimulationBootloader()
		{
			m_applicationName = "Test Application v1.00a 01/04/2012";
			m_applicationSize = 1024;
			// Reported until a download replaces it; a download never updates this value.
			m_applicationCrc = 41394;
			m_applicationSlot = 0;
			m_downloadBaudRate = 9600;
		}


		////////////////////////////////////////////////////////////////
		// Overrides from IBootloader
		////////////////////////////////////////////////////////////////

		public override string GetIBootloaderVersion()
		{
			return "Simulation Bootloader SW v1.00a";
		}

		public override string GetBootLoaderVersion(ICommunicationDevice icd)
		{
			return "Simulation Bootloader Host v1.00a";
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetApplicationDetails(ref string[] szAppDetails, ref int[] nLength, ref int[] nCRC, ref int nActiveSlot, ICommunicationDevice icd)
		{
			const bool SUCCESS = true;
			bool bRetVal = false;

			// Details are only reported while slot 0 holds an application; after an erase (slot
			// -1) this returns false.
			if (m_applicationSlot == 0)
			{
				// Simulate this command call taking a while
				Thread.Sleep(500);

				szAppDetails[0] = m_applicationName;
				nLength[0] = m_applicationSize;
				nCRC[0] = m_applicationCrc;
				nActiveSlot = m_applicationSlot;
				bRetVal = SUCCESS;
			}
			
			return bRetVal;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool DownloadApplication(int slotnumber, string Filename, ICommunicationDevice commsdevice)
		{
			const bool SUCCESS = true;

			bool bFileValid = false;
			Int32 nLoop;
			byte[] pcData = null;
			Int32 nDataToSend;
			int nDataCount = 0;
			int nSectorCount = 0;
			int nAppBaudRate;
			bool bAborted = false;
			bool bDownloaded = false;

			this.m_abortEvent.Reset();

			// Firstly, the slot number must be a '0'
			if (slotnumber == 0)
			{
				// Load the file
				pcData = new byte[0];
				bFileValid = this.LoadFileForProgramming(Filename, ref pcData);
				if (bFileValid)
				{
					// File is loaded. Erase the app first
					this.EraseApplication(0, commsdevice);

					nAppBaudRate = this.m_downloadBaudRate;
					if (nAppBaudRate != 9600)
					{
						this.ReportStatus(string.Format("Changing Baudrate to {0}", nAppBaudRate));
					}

					//Setup the loop values for downloading the hex file data in 8192 byte packets
					nSectorCount = 1;

					this.ReportStatus(string.Format("Flash Sector {0} Downloading", 0));

					for (nLoop = 0, nDataCount = 0; nLoop < pcData.Length; nLoop += nDataToSend, nDataCount++)
					{
						nDataToSend = pcData.Length - nLoop;

						if (nDataToSend > 8192)
						{
							nDataToSend = 8192;
						}

						// Wait for comms baud rate download time to elapse
						int timeout = Convert.ToInt32(Math.Ceiling(10000 / (double)this.m_downloadBaudRate * nDataToSend));
						// An abort signalled during the simulated transfer time stops the loop
						// early.
						if (this.m_abortEvent.WaitOne(timeout, false))
						{
							bAborted = true;
							break;
						}

						// Have we sent out enough data to move on to the next flash sector?
						if (nDataCount % 8 == 0)
						{
							Thread.Sleep(1000);

							this.ReportStatus(string.Format("Flash Sector {0} Downloading", nSectorCount));

							nSectorCount++;
						}

						this.ReportProgress(nLoop + nDataToSend, pcData.Length);
					}

					// An aborted transfer leaves the slot erased and the stored details unchanged,
					// and returns false below.
					if (!bAborted)
					{
						// Get the version of the application downloaded
						this.m_applicationName = base.GetFileVersion(Filename);
						this.m_applicationSize = pcData.Length;
						this.m_applicationSlot = 0;

						// Application is now downloaded
						bDownloaded = SUCCESS;
					}
				}
			}

			return bDownloaded;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetDownloadBaudRate(int nBaudRate)
        {
            Int32[] nBaudRates = new int[] { 9600, 19200, 38400, 57600, 115200 };
            int nTempBaudRate = System.Array.IndexOf(nBaudRates, nBaudRate);
            bool bSuccess = false;

            if (nTempBaudRate != -1)
            {
                m_downloadBaudRate = nBaudRate;
                bSuccess = true;
            }
            return bSuccess; 
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool EraseApplication(int slotnumber, ICommunicationDevice icd)
		{
			const bool SUCCESS = true;

			bool bRetVal = false;
			if (slotnumber == 0)
			{
				ReportStatus("Erasing Application {Slot 0}");
				System.Threading.Thread.Sleep(5000);
				m_applicationSlot = -1;
				bRetVal = SUCCESS;
			}

			return bRetVal;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetRunningApplication(int slotnumber, ICommunicationDevice icd)
		{
			//This operation is not possible
			return false;
		}
	}
}
