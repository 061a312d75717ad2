/*
 * Device-mask bits for NVIDIA outputs, four per kind: CRT in bits 0-3, TV in bits 8-11 and digital
 * flat panels in bits 16-19; NONE is the empty mask.
 */
using System;

namespace Solvimex.Display.Control.NVIDIA
{
    [FlagsAttribute]
    enum NV_TARGET_DEVICE_MASK : int
    {
        NV_DEVMASK_CRT0 = 0x00000001,
        NV_DEVMASK_CRT1 = 0x00000002,
        NV_DEVMASK_CRT2 = 0x00000004,
        NV_DEVMASK_CRT3 = 0x00000008,

        NV_DEVMASK_TV0 = 0x00000100,
        NV_DEVMASK_TV1 = 0x00000200,
        NV_DEVMASK_TV2 = 0x00000400,
        NV_DEVMASK_TV3 = 0x00000800,

        NV_DEVMASK_DFP0 = 0x00010000,
        NV_DEVMASK_DFP1 = 0x00020000,
        NV_DEVMASK_DFP2 = 0x00040000,
        NV_DEVMASK_DFP3 = 0x00080000,

        NONE = 0x00000000,
    };
}
