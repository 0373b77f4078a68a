/*
 * Moves slip attachment images between local disk and S3, using Cognito credentials in the
 * us-east-1 region. Object locations are built from a fixed base plus DataSyncManager's
 * onlineDbId. Each operation creates a fresh credential, stored in the credentials field, and a
 * fresh client. Downloads go to a local path built from the slip's TID, while bulk deletes name
 * objects by the slip's ONLINEID with a .jpeg suffix. One shared instance is exposed through
 * Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using lorneDex.DataModel;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Amazon.Runtime;
using Amazon.CognitoIdentity;
using Amazon.Util;

namespace lorneDex.DataSync
{
    public class AttachmentManager: BaseClasses.BaseClass
    {
        static private string bucketNameBase = "telvilin-attachments/";
        private string bucketName() { return bucketNameBase + DataSyncManager.Instance.onlineDbId; }
        static private readonly RegionEndpoint bucketRegion = RegionEndpoint.USEast1;
        private CognitoAWSCredentials credentials;

        public static AttachmentManager Instance { get; } = new AttachmentManager();

        private AttachmentManager()
        {
        }

        /// <summary>
        /// S3 errors are written to the console and swallowed, so callers cannot tell that a
        /// download failed; other exception types still propagate.
        /// </summary>
        public void downloadImage(string outputPath, string fileName)
        {
            credentials = new CognitoAWSCredentials("YOUR_IDENTITY_POOL_ID", bucketRegion);

            IAmazonS3 client = new AmazonS3Client(credentials, bucketRegion);
            TransferUtility fileTransferUtility = new TransferUtility(client);
            string id = credentials.GetIdentityId();
            try
            {
                fileTransferUtility.Download(outputPath, bucketName(), fileName);
            }
            catch (AmazonS3Exception e)
            {
                Console.WriteLine(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Skips slips with no attachment name; otherwise it stores the object named attachmentName
        /// at the TID-based path.
        /// </summary>
        public void downloadImageForSlip(SlipDataClass slip)
        {
            if (slip.attachmentName != null && slip.attachmentName.Length > 0)
            {
                string outputPath = filePathForSlip(slip);
                downloadImage(outputPath, slip.attachmentName);
            }
        }

        public void deleteFiles(List<string> fileNames)
        {
            credentials = new CognitoAWSCredentials("YOUR_IDENTITY_POOL_ID", bucketRegion);

            IAmazonS3 client = new AmazonS3Client(credentials, bucketRegion);
            string id = credentials.GetIdentityId();
            DeleteObjectsRequest multiObjectDeleteRequest = new DeleteObjectsRequest();
            // The request targets the base location, so each key carries the onlineDbId prefix;
            // for example, database 42 and file 7.jpeg give the key 42/7.jpeg.
            multiObjectDeleteRequest.BucketName = bucketNameBase;
            foreach(string fileName in fileNames)
            {

                multiObjectDeleteRequest.AddKey(DataSyncManager.Instance.onlineDbId + "/" + fileName);
            }

            try
            {
                DeleteObjectsResponse response = client.DeleteObjects(multiObjectDeleteRequest);
            }
            catch (DeleteObjectsException e)
            {
                // Process exception.
                DeleteObjectsResponse errorResponse = e.Response;
                // A partial failure lists the objects that were removed and those that were not,
                // with each error's code and message; nothing is rethrown.
                foreach (DeletedObject deletedObject in errorResponse.DeletedObjects)
                {
                    Console.WriteLine("Deleted item " + deletedObject.Key);
                }
                foreach (DeleteError deleteError in errorResponse.DeleteErrors)
                {
                    Console.WriteLine("Error deleting item " + deleteError.Key);
                    Console.WriteLine(" Code - " + deleteError.Code);
                    Console.WriteLine(" Message - " + deleteError.Message);
                }
            }
        }
        public void deleteAllFiles()
        {
            // Collects every slip flagged with an attachment and deletes their objects in one
            // request; if there are no such slips, no request is sent.
            List<SyncSlipClass> slips = DataSyncManager.Instance.QuerySlipSyncTable("Select * FROM SLIP WHERE ATTACHMENT == 1");
            IEnumerable<string> attachmentNames = slips.Select(x => x.ONLINEID + ".jpeg");
            if(attachmentNames.Count() > 0) {
                List<string> fileNameList = new List<string>();
                foreach(string fileName in attachmentNames)
                {
                    fileNameList.Add(fileName);
                }
                AttachmentManager.Instance.deleteFiles(fileNameList);
            }
        }

        /// <summary>
        /// Builds the local path as attachmentsPath\TID.jpeg, so TID 15 gives
        /// attachmentsPath\15.jpeg.
        /// </summary>
        static public string filePathForSlip(SlipDataClass slip)
        {
            return DataSyncManager.Instance.settings.attachmentsPath + "\\" + slip.TID + ".jpeg";
        }
    }
}
