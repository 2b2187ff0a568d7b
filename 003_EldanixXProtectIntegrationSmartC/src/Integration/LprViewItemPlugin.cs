/*
 * Registers the LPR view item; each manager it makes builds the view from the shared factory.
 */
using System;
using System.Drawing;
using VideoOS.Platform.Client;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.Integration
{
    internal class LprViewItemPlugin : ViewItemPlugin
    {
        private readonly ObjectsFactory objectsFactory;

        public LprViewItemPlugin(ObjectsFactory objectsFactory)
        {
            this.objectsFactory = objectsFactory;
        }

        /// <summary>
        /// A new Guid object is built on each read, but it always holds the same value.
        /// </summary>
        public override Guid Id => new Guid("D3D53CFF-7E3E-44D6-A2AE-780F42428715");

        public override string Name => "Eldanix LPR";

        public override Image Icon => null;

        public override void Init()
        {
        }

        public override void Close()
        {
        }

        public override ViewItemManager GenerateViewItemManager()
        {
            // Each call gives a new manager, and all of them share the one factory.
            return new LprViewItemManager(objectsFactory);
        }
    }
}
