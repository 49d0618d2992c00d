/*
 * Declares the calls the view models use to read campaigns and to delete one. The read calls take
 * IpnSettings, which IpnService turns into query parameters; DeleteIpn takes only the Id.
 */
using IpnClient.REST;
using IpnClient.ViewModel;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IpnClient.Service
{
    interface IIpnService
    {
        Task<IpnCompaign> GetIpn(UInt64 id, IpnSettings settings, CancellationToken token = default(CancellationToken));
        Task<List<IpnCompaign>> GetIpnCampaigns(IpnSettings settings, CancellationToken token = default(CancellationToken));
        Task<bool> DeleteIpn(UInt64 id, CancellationToken token = default(CancellationToken));
    }
}
