/*
 * Reconciles the database's lookup tables (sites, levels, plate statuses, vehicle colors, and
 * vehicle makes with their models) with a spreadsheet stream, and can also export them to one.
 * Export reads every table through Get and passes the snapshot to ExcelHelper. Import parses the
 * stream, opens a separate context on the same connection string and runs each Setup method inside
 * one TransactionScope. Each Setup method queues deletion of rows whose Id is absent from the
 * incoming data, inserts missing Ids with their explicit identity values, and renames rows whose
 * Name differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Eldanix.XProtectIntegration.Common;
using System.Transactions;

namespace Eldanix.XProtectIntegration.EventServerPlugin
{
    class MasterDataManager
    {
        /// <summary>
        /// Called on every Get and Import; Import uses the returned context only to read its
        /// connection string.
        /// </summary>
        private readonly Func<LprDatabaseContext> getDatabaseContext;

        public MasterDataManager(Func<LprDatabaseContext> getDatabaseContext)
        {
            this.getDatabaseContext = getDatabaseContext;
        }

        public Stream Export()
        {
            return ExcelHelper.MasterDataToStream(Get());
        }

        /// <summary>
        /// Each table is loaded with ToList before the cast, so the conversion runs in memory;
        /// makes convert to IdNameWithChilds so their models travel along as Childs.
        /// </summary>
        public BlackListMasterData Get()
        {
            var dataContext = getDatabaseContext();

            return new BlackListMasterData()
            {
                Levels = dataContext.Level.ToList().ConvertAll(item => (IdName)item).ToArray(),
                PlateStatuses = dataContext.PlateStatus.ToList().ConvertAll(item => (IdName)item).ToArray(),
                Sites = dataContext.Site.ToList().ConvertAll(item => (IdName)item).ToArray(),
                VehicleColors = dataContext.VehicleColor.ToList().ConvertAll(item => (IdName)item).ToArray(),
                VehicleMakes = dataContext.VehicleMake.ToList().ConvertAll(item => (IdNameWithChilds)item).ToArray()
            };
        }

        public void Import(Stream masterDataStream)
        {
            var dataContext = getDatabaseContext();
            var masterData = ExcelHelper.MasterDataFromStream(masterDataStream);
            // The import's tracked changes and raw commands go through this fresh context rather
            // than the one from the factory.
            using (var importContext = EldanixServiceBase.CreateAndInitDataContext(dataContext.Connection.ConnectionString))
            {
                // If any Setup call throws, Complete is never reached and disposing the scope
                // rolls back every delete, insert and rename made so far.
                using (var transaction = new TransactionScope())
                {
                    importContext.Connection.Open();
                    // Makes come last because SetupVehicleMakes also reconciles the Model table
                    // beneath them.
                    SetupSites(importContext, masterData);
                    SetupLevels(importContext, masterData);
                    SetupPlateStatuses(importContext, masterData);
                    SetupVehicleColors(importContext, masterData);
                    SetupVehicleMakes(importContext, masterData);
                    transaction.Complete();
                }
            }
        }

        /// <summary>
        /// Inserts models with the Ids from the input, all bound to the vehicleMakeId argument
        /// rather than any value on the IdName.
        /// </summary>
        private void InsertModels(LprDatabaseContext dataContext, List<IdName> toInsert, int vehicleMakeId)
        {
            // Flushing first sends queued deletions before the explicit inserts. For example, if
            // model 7 moves from make 2 to make 3, its delete must reach the database before it is
            // inserted again with Id 7.
            dataContext.SubmitChanges();
            dataContext.ExecuteCommand("SET IDENTITY_INSERT Model ON");
            toInsert.ForEach(model =>
            {
                dataContext.ExecuteCommand("insert into Model([Id],[Name],[VehicleMakeId]) values ({0},{1},{2})",
                     model.Id, model.Name, vehicleMakeId);
            });
            dataContext.ExecuteCommand("SET IDENTITY_INSERT Model OFF");
            dataContext.SubmitChanges();
        }

        /// <summary>
        /// Same pattern for tables that have only Id and Name. The doubled braces yield literal {0}
        /// and {1} placeholders, so Id and Name are passed as command arguments while the table
        /// name is spliced into the text.
        /// </summary>
        private void InsertValues(LprDatabaseContext dataContext, string tableName, List<IdName> toInsert)
        {
            dataContext.SubmitChanges();
            // IDENTITY_INSERT lets the rows keep the Ids from the input instead of receiving
            // generated ones.
            dataContext.ExecuteCommand($"SET IDENTITY_INSERT {tableName} ON");
            toInsert.ForEach(idName =>
            {
                dataContext.ExecuteCommand($"insert into {tableName}([Id],[Name]) values ({{0}},{{1}})", idName.Id, idName.Name);
            });
            dataContext.ExecuteCommand($"SET IDENTITY_INSERT {tableName} OFF");
            dataContext.SubmitChanges();
        }

        private void SetupLevels(LprDatabaseContext dataContext, BlackListMasterData masterData)
        {
            // For example, the database holds 1, 2, 3 and the file holds 2, 3, 4. Level 1 is
            // queued for deletion, 4 is inserted with Id 4, and 2 and 3 are renamed only if their
            // Name differs.
            var idNameIds = masterData.Levels.Select(t => t.Id).ToList();
            var toRemove = dataContext.Level.Where(item => !idNameIds.Contains(item.Id)).ToList();
            toRemove.ForEach(item => { dataContext.Level.DeleteOnSubmit(item); });

            var toInsert = masterData.Levels.Where(item => dataContext.Level.All(t => t.Id != item.Id)).ToList();
            if (toInsert.Any())
            {
                InsertValues(dataContext, "Level", toInsert);
            }

            // The lookups query the database, so rows just inserted by raw SQL are found too, and
            // their Names already match.
            masterData.Levels.ToList().ForEach(idName =>
            {
                var origItem = dataContext.Level.FirstOrDefault(item => item.Id == idName.Id);
                if (origItem != null && origItem.Name != idName.Name)
                {
                    origItem.Name = idName.Name;
                }
            });
            dataContext.SubmitChanges();
        }

        /// <summary>
        /// Reconciles the models of one make that already exists in the database.
        /// </summary>
        private void SetupModels(LprDatabaseContext dataContext, IdNameWithChilds vehicleMake)
        {
            var idNameIds = vehicleMake.Childs.Select(t => t.Id).ToList();
            var toRemove = dataContext.Model.Where(item => item.VehicleMakeId == vehicleMake.Id).Where(item => !idNameIds.Contains(item.Id)).ToList();
            // Models listed here but owned by another make are also deleted, so their Id can be
            // reinserted under this make.
            toRemove.AddRange(dataContext.Model.Where(item => item.VehicleMakeId != vehicleMake.Id).Where(item => idNameIds.Contains(item.Id)));
            toRemove.ForEach(item => { dataContext.Model.DeleteOnSubmit(item); });

            // A child is inserted when no row has both its Id and this make, which covers both new
            // Ids and Ids moved over from another make.
            var toInsert = vehicleMake.Childs.Where(item => dataContext.Model.All(t => t.Id != item.Id || t.VehicleMakeId != vehicleMake.Id)).ToList();
            if (toInsert.Any())
            {
                InsertModels(dataContext, toInsert, vehicleMake.Id);
            }

            // The rename lookup matches by Id alone. This method never submits; its renames are
            // flushed by a later SubmitChanges, either in InsertModels for another make or at the
            // end of SetupVehicleMakes.
            vehicleMake.Childs.ToList().ForEach(idName =>
            {
                var origItem = dataContext.Model.FirstOrDefault(item => item.Id == idName.Id);
                if (origItem != null && origItem.Name != idName.Name)
                {
                    origItem.Name = idName.Name;
                }
            });
        }

        /// <summary>
        /// Same delete, insert and rename steps as SetupLevels, applied to PlateStatus.
        /// </summary>
        private void SetupPlateStatuses(LprDatabaseContext dataContext, BlackListMasterData masterData)
        {
            var idNameIds = masterData.PlateStatuses.Select(t => t.Id).ToList();
            var toRemove = dataContext.PlateStatus.Where(item => !idNameIds.Contains(item.Id)).ToList();
            toRemove.ForEach(item => { dataContext.PlateStatus.DeleteOnSubmit(item); });

            var toInsert = masterData.PlateStatuses.Where(item => dataContext.PlateStatus.All(t => t.Id != item.Id)).ToList();
            if (toInsert.Any())
            {
                InsertValues(dataContext, "PlateStatus", toInsert);
            }

            masterData.PlateStatuses.ToList().ForEach(idName =>
            {
                var origItem = dataContext.PlateStatus.FirstOrDefault(item => item.Id == idName.Id);
                if (origItem != null && origItem.Name != idName.Name)
                {
                    origItem.Name = idName.Name;
                }
            });
            dataContext.SubmitChanges();
        }

        /// <summary>
        /// Same delete, insert and rename steps as SetupLevels, applied to Site.
        /// </summary>
        private void SetupSites(LprDatabaseContext dataContext, BlackListMasterData masterData)
        {
            var idNameIds = masterData.Sites.Select(t => t.Id).ToList();
            var toRemove = dataContext.Site.Where(item => !idNameIds.Contains(item.Id)).ToList();
            toRemove.ForEach(item => { dataContext.Site.DeleteOnSubmit(item); });

            var toInsert = masterData.Sites.Where(item => dataContext.Site.All(t => t.Id != item.Id)).ToList();
            if (toInsert.Any())
            {
                InsertValues(dataContext, "Site", toInsert);
            }

            masterData.Sites.ToList().ForEach(idName =>
            {
                var origItem = dataContext.Site.FirstOrDefault(item => item.Id == idName.Id);
                if (origItem != null && origItem.Name != idName.Name)
                {
                    origItem.Name = idName.Name;
                }
            });
            dataContext.SubmitChanges();
        }

        /// <summary>
        /// Same delete, insert and rename steps as SetupLevels, applied to VehicleColor.
        /// </summary>
        private void SetupVehicleColors(LprDatabaseContext dataContext, BlackListMasterData masterData)
        {
            var idNameIds = masterData.VehicleColors.Select(t => t.Id).ToList();
            var toRemove = dataContext.VehicleColor.Where(item => !idNameIds.Contains(item.Id)).ToList();
            toRemove.ForEach(item => { dataContext.VehicleColor.DeleteOnSubmit(item); });

            var toInsert = masterData.VehicleColors.Where(item => dataContext.VehicleColor.All(t => t.Id != item.Id)).ToList();
            if (toInsert.Any())
            {
                InsertValues(dataContext, "VehicleColor", toInsert);
            }

            masterData.VehicleColors.ToList().ForEach(idName =>
            {
                var origItem = dataContext.VehicleColor.FirstOrDefault(item => item.Id == idName.Id);
                if (origItem != null && origItem.Name != idName.Name)
                {
                    origItem.Name = idName.Name;
                }
            });
            dataContext.SubmitChanges();
        }

        private void SetupVehicleMakes(LprDatabaseContext dataContext, BlackListMasterData masterData)
        {
            var idNameIds = masterData.VehicleMakes.Select(t => t.Id).ToList();
            var toRemove = dataContext.VehicleMake.Where(item => !idNameIds.Contains(item.Id)).ToList();
            // A removed make has its models queued for deletion along with it, so no models are
            // left pointing at a deleted make.
            toRemove.ForEach(item =>
            {
                item.Model.ToList().ForEach(model => { dataContext.Model.DeleteOnSubmit(model); });
                dataContext.VehicleMake.DeleteOnSubmit(item);
            });

            // Only makes already in the database are renamed and have their models reconciled
            // here. New makes get their models through InsertModels below.
            masterData.VehicleMakes.ToList().ForEach(idName =>
            {
                var origItem = dataContext.VehicleMake.FirstOrDefault(item => item.Id == idName.Id);
                if (origItem != null)
                {
                    if (origItem.Name != idName.Name)
                    {
                        origItem.Name = idName.Name;
                    }
                    SetupModels(dataContext, idName);
                }
            });

            var toInsert = masterData.VehicleMakes.Where(item => dataContext.VehicleMake.All(t => t.Id != item.Id)).ToList();
            if (toInsert.Any())
            {
                // The cast drops the Childs so the makes fit InsertValues. Each new make's models
                // are then inserted under that make's Id.
                InsertValues(dataContext, "VehicleMake", toInsert.Cast<IdName>().ToList());
                toInsert.ForEach(idName => { InsertModels(dataContext, idName.Childs.ToList(), idName.Id); });
            }
            // Flushes whatever is still pending, such as make deletions, make renames and model
            // renames from SetupModels.
            dataContext.SubmitChanges();
        }
    }
}
