/*
 * Wires an LprDataFeedInfo's lazy-load delegates so its image and frame bytes are fetched from the
 * data retrieval service only when those delegates are invoked. Each load runs the blocking
 * service call on the thread pool and copies the returned stream into a byte array. The result is
 * assigned to the info's Image or Frame property after the await. Any exception during the fetch
 * is swallowed and leaves that property set to null.
 */
using System;
using System.Threading.Tasks;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    internal static class ImageLazyLoader
    {
        public static void AttachImageLazyLoading(this LprDataFeedInfo lprDataFeedInfo, IDataRetrieveService channel)
        {
            // Both closures capture the channel, so it must stay usable for as long as the info
            // object may request data.
            lprDataFeedInfo.LoadImageDataAsync = dataInfo => LoadImageAsync(dataInfo, channel);
            lprDataFeedInfo.LoadFrameDataAsync = dataInfo => LoadFrameAsync(lprDataFeedInfo, channel);
        }

        private static async void LoadFrameAsync(LprDataFeedInfo lprDataFeedInfo, IDataRetrieveService channel)
        {
            lprDataFeedInfo.Frame = await Task.Run(() =>
            {
                try
                {
                    using (var source = channel.GetFrameData(lprDataFeedInfo.Id, lprDataFeedInfo.DatabaseName)
                        .ReadStream())
                    {
                        return source.ToArray();
                    }
                }
                catch
                {
                    return null;
                }
            });
        }

        private static async void LoadImageAsync(LprDataFeedInfo lprDataFeedInfo, IDataRetrieveService channel)
        {
            lprDataFeedInfo.Image = await Task.Run(() =>
            {
                try
                {
                    using (var source = channel.GetImageData(lprDataFeedInfo.Id, lprDataFeedInfo.DatabaseName)
                        .ReadStream())
                    {
                        return source.ToArray();
                    }
                }
                catch
                {
                    return null;
                }
            });
        }
    }
}
