/*
 * Lists the backup states; NotCreated, as the first member, is the default value.
 */
using System;

namespace BackupClient
{
    public enum BackupState
    {
        NotCreated,
        Progress,
        CompletedEmpty,
        Completed,
        Loading,
        NotDefined
    }
}
