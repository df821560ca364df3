/*
 * Defines a checker whose Check method accepts a root object, a cloud flag and a bank name.
 */
using UnityEngine;
using Logging;
using Jboy;
using Fabric;

    public class AudioBankChecker
    {
        public AudioBankChecker()
        {
        }

        /// <summary>
        /// The body is empty, so a call reads no arguments and changes nothing.
        /// </summary>
        public void Check(GameObject newFabricRoot, bool isCloudAudio, string bankName)
        {
        }
    }
