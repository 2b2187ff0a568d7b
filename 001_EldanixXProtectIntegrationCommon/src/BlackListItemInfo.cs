/*
 * Watch-list entry that a client edits and sends back, tracking whether it differs from what was
 * loaded. Every property setter ends in OnPropertyChanged, which raises the event and then raises
 * IsChanged. The implicit conversion from the database entity fills the backing fields directly,
 * so a freshly loaded entry starts unchanged and raises no events. An entry made with the
 * constructor starts as changed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Eldanix.XProtectIntegration.Common.Annotations;

namespace Eldanix.XProtectIntegration.Common
{
    public class BlackListItemInfo : INotifyPropertyChanged
    {
        DateTime crimeTime;
        string features;
        int id;
        /// <summary>
        /// Dirty flag: true for new entries and after any edit, false only straight after
        /// conversion from a database row, unless set back by a caller.
        /// </summary>
        bool isChanged;
        IdName level;
        string lpr;
        IdName model;
        IdName plateStatus;
        IdName site;
        IdName vehicleColor;
        IdName vehicleMake;

        public BlackListItemInfo()
        {
            // Set before CrimeTime is assigned, so that assignment's OnPropertyChanged finds
            // IsChanged already true and raises no second event; generateAlarm goes straight to
            // its field, so no event fires for it.
            isChanged = true;
            CrimeTime = DateTime.Now;
            generateAlarm = true;
        }

        public DateTime CrimeTime
        {
            get { return crimeTime; }
            set
            {
                if (value.Equals(crimeTime)) return;
                crimeTime = value;
                OnPropertyChanged();
            }
        }

        bool generateAlarm;

        public bool GenerateAlarm
        {
            get { return generateAlarm; }
            set
            {
                if (value.Equals(generateAlarm)) return;
                generateAlarm = value;
                OnPropertyChanged();
            }
        }

        public string Features
        {
            get { return features; }
            set
            {
                if (value == features) return;
                features = value;
                OnPropertyChanged();
            }
        }

        public int Id
        {
            get { return id; }
            set
            {
                if (value == id) return;
                id = value;
                OnPropertyChanged();
            }
        }

        public bool IsChanged
        {
            get { return isChanged; }
            set
            {
                if (value.Equals(isChanged)) return;
                isChanged = value;
                OnPropertyChanged();
            }
        }

        public IdName Level
        {
            get { return level; }
            set
            {
                if (Equals(value, level)) return;
                level = value;
                OnPropertyChanged();
            }
        }

        public string Lpr
        {
            get { return lpr; }
            set
            {
                if (value == lpr) return;
                lpr = value;
                OnPropertyChanged();
            }
        }

        public IdName Model
        {
            get { return model; }
            set
            {
                // The static Equals uses IdName's value equality, so assigning a new IdName with
                // the same Id and Name returns early and leaves IsChanged untouched.
                if (Equals(value, model)) return;
                model = value;
                OnPropertyChanged();
            }
        }

        public IdName PlateStatus
        {
            get { return plateStatus; }
            set
            {
                if (Equals(value, plateStatus)) return;
                plateStatus = value;
                OnPropertyChanged();
            }
        }

        public IdName Site
        {
            get { return site; }
            set
            {
                if (Equals(value, site)) return;
                site = value;
                OnPropertyChanged();
            }
        }

        public IdName VehicleColor
        {
            get { return vehicleColor; }
            set
            {
                if (Equals(value, vehicleColor)) return;
                vehicleColor = value;
                OnPropertyChanged();
            }
        }

        public IdName VehicleMake
        {
            get { return vehicleMake; }
            set
            {
                if (Equals(value, vehicleMake)) return;
                vehicleMake = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));

            if (propertyName != "IsChanged") IsChanged = true;
        }

        public static implicit operator BlackListItemInfo(BlackList input)
        {
            if (input == null) return null;

            // Each related entity must be non-null, because its conversion to IdName reads Id and
            // Name. ToLocalTime treats an Unspecified or UTC value as UTC. VehicleMake is copied
            // into a plain IdName so that, under IdName's exact-type Equals, it can match other
            // IdName values.
            return new BlackListItemInfo
            {
                id = input.Id,
                lpr = input.Lpr,
                site = input.Site,
                level = input.Level,
                plateStatus = input.PlateStatus,
                model = input.Model,
                crimeTime = input.CrimeTime.ToLocalTime(),
                features = input.Features,
                vehicleColor = input.VehicleColor,
                vehicleMake = new IdName
                {
                    Id = input.VehicleMake.Id,
                    Name = input.VehicleMake.Name
                },
                generateAlarm = input.GenerateAlarm,
                isChanged = false
            };
        }
    }
}
