// Stands in for WIA automation's DeviceInfos (wiaaut.dll): the collection of DeviceInfo.
using System.Collections;

namespace WIA
{
    public interface DeviceInfos : IEnumerable
    {
    }
}
