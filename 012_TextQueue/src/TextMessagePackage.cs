/*
 * A plain serializable record pairing a text message and command with a camera id and date.
 */
using System;

namespace TextQueue
{
    /// <summary>
    /// Lets serializers that require this attribute store the public fields.
    /// </summary>
    [Serializable]
    public class TextMessagePackage
    {
        public string objectGuid;
        public int cameraId;
        public string message;
        public string command;
        public DateTime messageDate;
    }
}
