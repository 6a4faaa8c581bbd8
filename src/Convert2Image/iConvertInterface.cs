/*
 * Declares the aspect-ratio choices used by the settings and the operations a converter exposes.
 */
using System;

namespace Convert2Image
{
    public enum enAspectRatio
    {
        ar_NotDefined,
        ar_16zu9,
        ar_4zu3,
        ar_1zu1
    }

    interface iConvertInterface
    {
        Boolean Convert();
        Boolean CheckValidationBytes();
        void Dispose();
    }
}
