/*
 * Item flags use bits 1–16. Each container flag is its item flag shifted left eight, e.g. ItemEdit
 * 2 becomes ContainerEdit 512.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core {
	[Flags]
	public enum BasePermissionSet: Int16 {
		ItemAccess      = 1,
		ItemEdit        = 2,
		ItemAdd         = 4,
		ItemDelete      = 8,
		ItemPrint       = 16,
		ContainerAccess = 256,
		ContainerEdit   = 512,
		ContainerAdd    = 1024,
		ContainerDelete = 2048,
		ContainerPrint  = 4096,
		Empty           = 0,
	}
}
