// Stand-in for the Cognito sign-in (AWSSDK.CognitoIdentity's CognitoAWSCredentials), which is not
// served here. There is no identity service: the identity id is derived from the pool id, and
// the credentials are plain keys made from it. The S3 stand-in does not check signatures, so
// AmazonS3Client only needs credentials it can sign with.
using System;
using System.Security.Cryptography;
using System.Text;
using Amazon;
using Amazon.Runtime;

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : AWSCredentials
    {
        string identityId;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            // The same pool always gives the same identity: "<region>:<guid from the pool id>".
            using (MD5 md5 = MD5.Create())
            {
                Guid guid = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(identityPoolId)));
                identityId = region.SystemName + ":" + guid;
            }
        }

        public string GetIdentityId()
        {
            return identityId;
        }

        public override ImmutableCredentials GetCredentials()
        {
            string key = identityId.Substring(identityId.IndexOf(':') + 1).Replace("-", "").ToUpperInvariant();
            return new ImmutableCredentials("ANON" + key.Substring(0, 16), key, null);
        }
    }
}
