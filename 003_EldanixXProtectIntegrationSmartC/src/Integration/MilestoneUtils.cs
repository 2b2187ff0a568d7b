/*
 * Collects the camera items in the Milestone configuration by walking the item tree returned for
 * Kind.Camera. The walk recurses through server, camera and folder nodes and yields every
 * non-folder camera it meets. The results are then reduced to one item per camera ObjectId and
 * sorted by Name.
 */
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.Integration
{
    internal static class MilestoneUtils
    {
        /// <summary>
        ///     Gets cameras from the Milestone config.
        /// </summary>
        /// <returns>
        ///     A list of <see cref="VideoOS.Platform.Item" />.
        /// </returns>
        public static IList<Item> GetCameras()
        {
            var items = Configuration.Instance.GetItemsByKind(Kind.Camera);

            // A camera reachable through several folders is yielded more than once. Grouping by
            // ObjectId keeps its first occurrence, so a camera listed under two groups is returned
            // only once.
            return GetCameras(items)
                .GroupBy(item => item.FQID.ObjectId)
                .Select(item => item.First())
                .OrderBy(item => item.Name)
                .ToList();
        }

        private static IEnumerable<Item> GetCameras(IEnumerable<Item> items)
        {
            // A null child collection ends that branch without yielding anything.
            if (items == null)
                yield break;

            foreach (var item in items)
            {
                if (item.FQID.FolderType == FolderType.No
                    && item.FQID.Kind == Kind.Camera)
                {
                    yield return item;
                }

                // Only server, camera and folder nodes are descended into. Items of any other kind
                // are skipped together with their subtrees.
                if (item.FQID.Kind != Kind.Server
                    && item.FQID.Kind != Kind.Camera
                    && item.FQID.Kind != Kind.Folder)
                    continue;

                foreach (var child in GetCameras(item.GetChildren()))
                    yield return child;
            }
        }
    }
}
