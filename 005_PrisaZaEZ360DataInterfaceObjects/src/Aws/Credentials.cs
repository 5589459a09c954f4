namespace PrisaZa.EZ360DataInterface.Objects.Aws
{
    /// <summary>
    /// Configuration credentials account AWS
    /// </summary>
    public class Credentials
    {
        /// <summary>
        /// The access key.
        /// </summary>
        public string AwsAccessKey { get; set; }
        /// <summary>
        /// The Secret Key.
        /// </summary>
        public string AwsSecretKey { get; set; }
        /// <summary>
        /// The Bucket name.
        /// </summary>
        public string BucketName { get; set; }
        /// <summary>
        /// Region endpoint in AWS.
        /// </summary>
        public string RegionEndpoint { get; set; }
    }
}
