/*
 * SendReport takes a list of long card identifiers and returns a bool.
 */
using System.Collections.Generic;

namespace ZvitClientInterface.Interop1C
{
	public interface IInterface1C
	{
        bool SendReport(List<long> lstCards);
    }
}
