/*
 * One plate read as the feed, the search and the alarms see it: the read's own fields, the camera
 * it came from, the database that stores it and the black-list entry it matched. It crosses WCF as
 * XML; the plate image and the frame are not sent with it but loaded on first use through the
 * loaders a client attaches, and their arrival is announced by PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Eldanix.XProtectIntegration.Common
{
    [DataContract]
    public class LprDataFeedInfo : INotifyPropertyChanged
    {
        byte[] image;
        byte[] frame;
        bool imageRequested;
        bool frameRequested;

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string LpId { get; set; }

        [DataMember]
        public string Lane { get; set; }

        [DataMember]
        public DateTime TimeLocal { get; set; }

        [DataMember]
        public DateTime TimeUtc { get; set; }

        [DataMember]
        public string DatabaseName { get; set; }

        [DataMember]
        public string MilestoneCameraId { get; set; }

        [DataMember]
        public string CameraName { get; set; }

        [DataMember]
        public bool IsInBlackList { get; set; }

        [DataMember]
        public BlackListItemInfo BlackListProperties { get; set; }

        /// <summary>
        /// The alarm's text: the features written on the matched black-list entry.
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// The alarm's type: the plate status of the matched black-list entry.
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        public Action<LprDataFeedInfo> LoadImageDataAsync { get; set; }

        public Action<LprDataFeedInfo> LoadFrameDataAsync { get; set; }

        /// <summary>
        /// The first read starts the attached loader once and gives null until the loader sets
        /// the bytes.
        /// </summary>
        public byte[] Image
        {
            get
            {
                if (image == null && !imageRequested && LoadImageDataAsync != null)
                {
                    imageRequested = true;
                    LoadImageDataAsync(this);
                }
                return image;
            }
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }

        public byte[] Frame
        {
            get
            {
                if (frame == null && !frameRequested && LoadFrameDataAsync != null)
                {
                    frameRequested = true;
                    LoadFrameDataAsync(this);
                }
                return frame;
            }
            set
            {
                frame = value;
                OnPropertyChanged("Frame");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public static LprDataFeedInfo CreateFromData(LprData lprData, string cameraId, string cameraName, BlackListItemInfo blackListItemInfo)
        {
            return new LprDataFeedInfo
            {
                Id = lprData.Id,
                LpId = lprData.LpId,
                Lane = lprData.Lane,
                TimeLocal = lprData.TimeLocal,
                TimeUtc = lprData.TimeUtc,
                MilestoneCameraId = cameraId,
                CameraName = cameraName,
                IsInBlackList = blackListItemInfo != null,
                BlackListProperties = blackListItemInfo,
                Message = blackListItemInfo == null ? null : blackListItemInfo.Features,
                Type = blackListItemInfo == null || blackListItemInfo.PlateStatus == null ? null : blackListItemInfo.PlateStatus.Name
            };
        }
    }
}
