/*
 * Plain data record with public identifier, skin, URL, localization-key and sprite-name fields,
 * and no behaviour.
 */
using UnityEngine;

namespace Obnerix
{
    public class SpecialButton
    {
        public int
        number;

        public int
        id;

        public int
        idSkin;

        public string
        openURL;

        public string
        localizeKey;

        public string
        spriteName;
    }
}
