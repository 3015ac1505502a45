/*
 * Takes downloaded content in chunks and writes each chunk to a target stream. It also reports
 * progress in megabytes and as a share of 100 units of work. Write errors are caught and kept
 * rather than thrown, so callers check the result of ReportBytes or StreamException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.ibm.team.build.resources;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.build.util
{
	internal sealed class ContentDownloader : IBytesReporter
	{
		private readonly List<Byte> bytes = new List<Byte>();
		private readonly decimal _totalBytesToRead;
		private decimal _totalBytesReported;
		private readonly IProgressMonitor _monitor;

		public IList<Byte> Bytes
		{
			get { return bytes; }
		}

		private Exception _exception;

		public Exception StreamException
		{
			get { return _exception; }
		}

		private readonly Stream _streamToSave;

		private const long ByteToMbConvert = 1048576;

		public ContentDownloader(long totalBytesToRead, Stream streamToSave, IProgressMonitor monitor)
		{
			_totalBytesToRead = totalBytesToRead;
			_monitor = monitor;
			_streamToSave = streamToSave;
		}

		private void SaveToStream(Byte[] reportedBytes)
		{
			try
			{
				_streamToSave.Write(reportedBytes, 0, reportedBytes.Length);
			}
			catch (Exception e)
			{
				_exception = e;
			}
		}

		public bool ReportBytes(Byte[] reportedBytes, out Exception exp)
		{
			exp = null;

			_totalBytesReported += reportedBytes.Length;


			// Example: a 1048576-byte chunk of a 10485760-byte download adds 10 units, and the
			// subtask shows 1 of 10 MB. A total of zero adds no work, so there is no division by
			// zero.
			_monitor.Subtask = string.Format(BuildUIResources.DownloadedBytesProgress,
									Math.Round(_totalBytesReported/ByteToMbConvert, 2),
									Math.Round(_totalBytesToRead/ByteToMbConvert, 2));
			// monitor progress
			double totalWork = _totalBytesToRead != 0 ? reportedBytes.Length * 100d / (double)_totalBytesToRead : 0.0;
			_monitor.InternalWorked(totalWork);

			SaveToStream(reportedBytes);
			// Once a write fails, _exception stays set, so every later call also returns false.
			if (_exception != null)
			{
				exp = _exception;
				return false;
			}
			return true;
		}
	}
}
