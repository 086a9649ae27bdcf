/*
 * Holds a list of encrypted key entries, each with key text, an integer type and an id; the list
 * starts null.
 */
using System.Collections.Generic;

namespace SyreBex.Model
{
    public class UserKeysInfoModel
    {
        public List<EncryptedKeyModel> keys;
    }

    public class EncryptedKeyModel
    {
        public string encryptedKey;

        public int keyType;

        public string keyUuid;
    }
}
