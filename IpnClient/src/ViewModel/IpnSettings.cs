/*
 * Client details sent as query parameters with each campaign request, plus a flag that turns off
 * server-side deletion.
 */
using System;

namespace IpnClient.ViewModel
{
    public class IpnSettings
    {
        public bool Prepublish { get; set; }
        public int Language { get; set; }
        public Version Build { get; set; }
        public bool DontDeleteCampaigns { get; set; }
    }
}
