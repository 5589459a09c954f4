/*
 * Applies a camera change notification to the repository by copying selected camera columns onto
 * the register that points at that camera. The camera itself is not stored in the repository. Its
 * Number, VideoHQ and VideoLQ values live on the register as CameraNumber, VideoHQ and VideoLQ,
 * and every outcome is reported through the optional action callback.
 */
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using System;
using System.Collections.Generic;
using System.Linq;
namespace PrisaZa.BriteFen.Database.Notifications
{
    public class ChangeCamera : DBChange
    {
        public override void Update(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // Nothing happens unless the base class's IsImportantUpdate accepts the changed column
            // list.
            if (IsImportantUpdate(Columns))
            {
                // If no register references this camera ID, the method returns without logging
                // anything.
                if (repository.Registers.Any(r => r.Value.CameraID == ID))
                {
                    // Only the first matching register is updated, so a second register with the
                    // same CameraID keeps its old values.
                    var register = repository.Registers.FirstOrDefault(r => r.Value.CameraID == ID).Value;
                    if (register != null)
                    {
                        Camera databaseCamera;
                        // A lookup that throws KeyNotFoundException is treated like a null result,
                        // so both end in the 'does not exist in database' message.
                        try
                        {
                            databaseCamera = dbm.Objects.GetCameraById(repository, ID, DBOption.BY_IDS);
                        }
                        catch (KeyNotFoundException)
                        {
                            databaseCamera = null;
                        }

                        if (databaseCamera != null)
                        {

                            // Each column is logged as old => new before it is copied, so the
                            // message shows the register's previous value. Columns not named below
                            // are ignored.
                            foreach (var column in Columns)
                            {
                                switch (column)
                                {
                                    case "Number":
                                        action?.Invoke($"CAMERA: {register.Name}({register.ID}) Number: ({register.CameraNumber}) => ({databaseCamera.Number})");
                                        register.CameraNumber = databaseCamera.Number;
                                        break;
                                    case "VideoHQ":
                                        action?.Invoke($"CAMERA: {register.Name}({register.ID}) VideoHQ: ({register.VideoHQ}) => ({databaseCamera.VideoHQ})");
                                        register.VideoHQ = databaseCamera.VideoHQ;
                                        break;
                                    case "VideoLQ":
                                        action?.Invoke($"CAMERA: {register.Name}({register.ID}) VideoLQ: ({register.VideoLQ}) => ({databaseCamera.VideoLQ})");
                                        register.VideoLQ = databaseCamera.VideoLQ;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            action?.Invoke($"CAMERA: does not exist ({ID}) in database and has not been updated in repository");
                            return;
                        }

                    }
                    else
                    {
                        // Reached when the matching register entry holds a null value.
                        action?.Invoke($"CAMERA: does not exist ({ID}) in repository and has not been updated in repository");
                        return;
                    }
                }
            }
        }
    }
}
