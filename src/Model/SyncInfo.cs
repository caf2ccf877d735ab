using System;
using SQLite;

namespace WeighbridgeModule.Model
{
    /// <summary>
    /// The sync state of a ticket or photo. Status is derived from the stored fields: an error
    /// wins, then a download time means Synced, and a record created here that has not been
    /// downloaded is LocalModified.
    /// </summary>
    [Serializable]
    class SyncInfo
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }

        public bool InProgress { get; set; }

        public string LastError { get; set; }

        public bool LastErrorIsCritical { get; set; }

        public bool IsNewlyCreated { get; set; }

        /// <summary>
        /// Null while the local copy is out of date (see MarkAsOutOfDate) or was never downloaded.
        /// </summary>
        public DateTime? DownloadTimeUTC { get; set; }

        [Ignore]
        public SyncStatus Status
        {
            get
            {
                if( !string.IsNullOrEmpty( LastError ) )
                    return SyncStatus.ErrorOccured;

                if( DownloadTimeUTC == null && IsNewlyCreated )
                    return SyncStatus.LocalModified;

                return SyncStatus.Synced;
            }
        }

        public void StartSync()
        {
            InProgress = true;
        }

        public void EndSync()
        {
            InProgress = false;
        }

        public void MarkAsOutOfDate()
        {
            DownloadTimeUTC = null;
        }

        /// <summary>
        /// Takes what the sync wrote to the stored row, which is newer than this copy.
        /// </summary>
        public void Merge( SyncInfo stored )
        {
            Id = stored.Id;
            InProgress = stored.InProgress;
            LastError = stored.LastError;
            LastErrorIsCritical = stored.LastErrorIsCritical;
            IsNewlyCreated = stored.IsNewlyCreated;
            DownloadTimeUTC = stored.DownloadTimeUTC;
        }

        public override string ToString()
        {
            return $"Sync #{Id}: {Status}, InProgress={InProgress}, Downloaded={DownloadTimeUTC:s}, LastError=\"{LastError}\"";
        }
    }
}
