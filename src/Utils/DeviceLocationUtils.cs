/*
 * Reads the device position once and stores it in the shared CState.deviceLocation as
 * "longitude,latitude". It stores null when no position is returned or when the lookup throws, and
 * in that case the exception is also logged.
 */
using System;
using System.Threading.Tasks;
using LorroRix.Common;
using LorroRix.Module;

namespace LorroRix.Utils {
    public class DeviceLocationUtils {
        public static async Task GetDeivicePositon() {
            try {
                DeviceLocation deviceLocation = new DeviceLocation();
                Windows.Devices.Geolocation.Geoposition position = await deviceLocation.GetPosition();
                if (position != null) {
                    CState.deviceLocation = position.Coordinate.Longitude + "," + position.Coordinate.Latitude;
                } else {
                    CState.deviceLocation = null;
                }
            } catch (Exception e) {
                WriteLog.Write("DeviceLocationUtils.GetPosition", e);
                CState.deviceLocation = null;
            }
        }
    }
}
