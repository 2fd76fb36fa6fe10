/*
 * Plain property bag with no logic, grouping a file name, firms, a progress object, two flags, and
 * error text with an exception.
 */
using System;
using ZvitInterface;
using ZvitInterface.Backup;

namespace ZvitClientInterface.Backup
{
	class ThParams
	{
		public string FileName { get; set; }
		public BakFirms Firms { get; set; }

		public string Error { get; set; }
		public Exception Exception { get; set; }

		public IProgressParam Progress { get; set; }

		public bool Prepare { get; set; }

		public bool UsePath { get; set; }
	}
}
