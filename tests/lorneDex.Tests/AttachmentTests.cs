using System;
using System.IO;
using System.Linq;
using System.Net;

using lorneDex.DataModel;
using lorneDex.DataSync;
using lorneDex.TimeslipsAPI;
using Newtonsoft.Json;
using Stubs;
using Xunit;

namespace lorneDex.Tests
{
    public class AttachmentTests
    {
        /// <summary>
        /// Built once, when the class is first used, and shared by every test here. Its Requests
        /// log and storage folder therefore keep whatever earlier tests left.
        /// </summary>
        private static readonly S3StandIn s3 = StartS3();

        private static S3StandIn StartS3()
        {
            TestEnvironment.Ensure();
            S3StandIn standIn = new S3StandIn(TestEnvironment.FreePort(), Path.Combine(TestEnvironment.Home, "s3"));
            standIn.Start();
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", "http://127.0.0.1:" + standIn.Port);
            return standIn;
        }

        /// <summary>
        /// Uploads a photo the way a phone would, under the current online database.
        /// </summary>
        private static byte[] Upload(string fileName)
        {
            // A fresh GUID's 16 bytes make each photo unique, so a byte-for-byte match proves the
            // file came from this upload and not from an earlier run.
            byte[] photo = Guid.NewGuid().ToByteArray();
            using (WebClient web = new WebClient())
            {
                web.UploadData(s3.Address + "telvilin-attachments/db-1/" + fileName, "PUT", photo);
            }
            return photo;
        }

        private static bool Stored(string fileName)
        {
            return File.Exists(s3.FileFor("telvilin-attachments/db-1/" + fileName));
        }

        [Fact]
        public void DownloadImageForSlipWritesTheStoredPhotoUnderTheSlipTID()
        {
            byte[] photo = Upload("photo-7101.jpeg");
            SlipDataClass slip = new SlipDataClass() { TID = 7101, attachmentName = "photo-7101.jpeg" };

            AttachmentManager.Instance.downloadImageForSlip(slip);

            string path = AttachmentManager.filePathForSlip(slip);
            // The local file takes its name from the TID with a backslash before it: TID 7101
            // gives attachmentsPath + "\7101.jpeg", not the attachment's own name photo-7101.jpeg.
            Assert.Equal(DataSyncManager.Instance.settings.attachmentsPath + "\\7101.jpeg", path);
            Assert.Equal(photo, File.ReadAllBytes(path));
        }

        [Fact]
        public void ASlipWithoutAttachmentNameMakesNoRequest()
        {
            // The log is shared, so the test compares counts before and after instead of expecting
            // zero.
            int before = s3.Requests.Count;

            AttachmentManager.Instance.downloadImageForSlip(new SlipDataClass() { TID = 7102 });
            AttachmentManager.Instance.downloadImageForSlip(new SlipDataClass() { TID = 7103, attachmentName = "" });

            Assert.Equal(before, s3.Requests.Count);
        }

        [Fact]
        public void DeleteAllFilesRemovesExactlyThePhotosOfFlaggedSlips()
        {
            // Random onlineIds keep these keys from matching photos that other tests or earlier
            // runs left in the shared storage.
            string[] flagged = { "del-" + Guid.NewGuid().ToString("N"), "del-" + Guid.NewGuid().ToString("N") };
            string unflagged = "keep-" + Guid.NewGuid().ToString("N");
            foreach (string onlineId in flagged)
            {
                // Each photo is uploaded as onlineId + ".jpeg" while the record's attachmentName
                // is "photo.jpeg", so deleteAllFiles must build the key from onlineId. Both
                // flagged records share RECID 7200.
                new SlipDataClass() { RECID = 7200, onlineId = onlineId, attachmentName = "photo.jpeg" }.InsertIntoSyncDatabase();
                Upload(onlineId + ".jpeg");
            }
            // This record has no attachmentName. That is the only thing that sets it apart from
            // the flagged ones, and its photo must survive.
            new SlipDataClass() { RECID = 7201, onlineId = unflagged }.InsertIntoSyncDatabase();
            Upload(unflagged + ".jpeg");

            AttachmentManager.Instance.deleteAllFiles();

            Assert.All(flagged, onlineId => Assert.False(Stored(onlineId + ".jpeg")));
            Assert.True(Stored(unflagged + ".jpeg"));
        }

        [Fact]
        public void AnImportedPhoneSlipEndsWithItsPhotoOnDiskLinkedFromItsSlipExtra()
        {
            string photoName = "phone-" + Guid.NewGuid().ToString("N") + ".jpeg";
            byte[] photo = Upload(photoName);
            string description = "Photo slip " + Guid.NewGuid().ToString("N");
            // Uses this database's id, because a slips file for another database is refused
            // (ImportSlipsJSON returns -1, as DataSyncManagerTests checks).
            string json = DataSyncManagerTests.PhoneSlipsJson(DataSyncManager.Instance.timeslipsDatabaseManager.databaseId, description, photoName);
            // The expected path is worked out from the parsed JSON slip before the import. Its TID
            // is 8000 plus the description length: 11 + 32 = 43 characters gives TID 8043.
            string path = AttachmentManager.filePathForSlip(JsonConvert.DeserializeObject<FileSlipClass>(json).SLIPS[0]);

            Assert.Equal(1, DataSyncManager.Instance.ImportSlipsJSON(json, false));

            SlipDataClass created = Assert.Single(DataSyncManagerTests.HostSlipsWith(description));
            SlipTableClass slipTable = new SlipTableClass(DataSyncManager.Instance.timeslipsDatabaseManager.database);
            // The slip extra's attachmentLink must hold the same local path the photo was written
            // to. The table is released before the file check.
            Assert.Equal(path, slipTable.GetSlipExtra(created).attachmentLink);
            slipTable.ReleaseTable();
            Assert.Equal(photo, File.ReadAllBytes(path));
        }
    }
}
