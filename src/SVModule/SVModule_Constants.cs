/*
 * Two integer constants and a struct holding two byte arrays and an active flag.
 */
using UnityEngine;

namespace SVModule
{
    internal static class Constants
    {
        public const int STRG_NUM = 5;
        public const int STRG_BUF_LEN = 8;
    };

    public struct DATA_STRG
    {
        /// <summary>
        /// As struct fields, both arrays stay null until assigned.
        /// </summary>
        public byte[] acStorage;
        public bool bActive;
        public byte[] acGarbage;
    };
}
