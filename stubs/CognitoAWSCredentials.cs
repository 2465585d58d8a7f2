// Stand-in for Amazon.CognitoIdentity.CognitoAWSCredentials, whose package (AWSSDK.CognitoIdentity)
// is not served here. Cognito is a sign-in service and is not rebuilt: this class only lets the
// app build and run, and hands plain local credentials to the DynamoDB client, which a local
// DynamoDB (see README) accepts. Against the real AWS they are refused.
using Amazon.Runtime;

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : AWSCredentials
    {
        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
        }

        public override ImmutableCredentials GetCredentials()
        {
            return new ImmutableCredentials("local", "local", null);
        }
    }
}
