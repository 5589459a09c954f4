/*
 * Applies one database change notification for a register row to the repository's Registers
 * dictionary, keyed by ID. Registers are loaded through the objects context, and a
 * KeyNotFoundException thrown by that lookup is handled the same way as a row that is not found.
 * Insert adds a register only when its controller is set, that controller's location is set, and
 * that location is already present in the repository's Locations. Update copies the reported
 * columns, including a group of camera fields, onto the existing cached register. Outcomes are
 * reported as text through the optional callback.
 */
using System;
using System.Collections.Generic;

using PrisaZa.BriteFen.Objects;

namespace PrisaZa.BriteFen.Database.Notifications
{
    public class ChangeRegister : DBChange
    {
        public override void Delete(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // The dictionary may hold a null value for this ID. In that case the entry stays in
            // place and no message is sent.
            if (repository.Registers.ContainsKey(ID))
            {
                Objects.Locations.Register register = repository.Registers[ID];
                if (register != null)
                {
                    // The message is built before Remove, while the register is still in the
                    // dictionary.
                    action?.Invoke(string.Format("REGISTER: {0}({1}) has been deleted from repository.", register.Name, register.ID));

                    repository.Registers.Remove(ID);
                }
            }
            else action?.Invoke(string.Format("REGISTER: does not exist ({0}) in repository and has not been removed from repository", this.ID));
        }

        public override void Insert(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // An ID that is already cached is only reported, never reloaded or replaced.
            if (!repository.Registers.ContainsKey(ID))
            {
                Objects.Locations.Register register;
                // A KeyNotFoundException from the lookup is turned into a null register, so it
                // falls through to the "does not exist in database" message instead of escaping.
                try
                {
                    register = dbm.Objects.GetRegisterById(repository, ID, DBOption.BY_IDS);
                }
                catch (KeyNotFoundException)
                {
                    register = null;
                }

                if (register != null)
                {
                    // Each missing link in the chain register, controller, location gets its own
                    // message naming which part is unset.
                    if (register.Controller != null)
                    {
                        if (register.Controller.Location != null)
                        {
                            // The location must already be cached. For example, a register whose
                            // controller points at location 7 is rejected while Locations has no
                            // key 7. Nothing here retries the insert later.
                            if (repository.Locations.ContainsKey(register.Controller.Location.ID))
                            {
                                repository.Registers.Add(register.ID, register);

                                action?.Invoke(string.Format("REGISTER: {0}({1}) has been inserted into repository.", register.Name, register.ID));
                            }
                            else action?.Invoke(string.Format("REGISTER: {0}({1}) has not been inserted into repository. Location ({2}) does not exist in repository.", register.Name, register.ID, register.Controller.Location.ID));
                        }
                        else action?.Invoke(string.Format("REGISTER: {0}({1}) has not been inserted into repository. Register.Controller.LocationID not set in database.", register.Name, register.ID));
                    }
                    else action?.Invoke(string.Format("REGISTER: {0}({1}) has not been inserted into repository. Register.Controller not set in database.", register.Name, register.ID));
                }
                else action?.Invoke(string.Format("REGISTER: does not exist ({0}) in database and has not been inserted into repository.", this.ID));
            }
            else
            {
                Objects.Locations.Register register = repository.Registers[ID];
                // The null-conditional guards against a null value stored under this ID, and the
                // ID printed is the notification's own.
                action?.Invoke(string.Format("REGISTER: {0}({1}) has already been loaded into repository.", register?.Name, ID));
            }
        }

        public override void Update(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // Changes limited to ModifiedOn and/or ModifiedBy are skipped. An ID not found in
            // Registers is also skipped, without any message.
            if (IsImportantUpdate(this.Columns))
            {
                if (repository.Registers.ContainsKey(ID))
                {
                    Objects.Locations.Register repositoryRegister = repository.Registers[ID];
                    // A null value stored under the ID is reported as not existing in the
                    // repository.
                    if (repositoryRegister != null)
                    {
                        Objects.Locations.Register register;
                        // As in Insert, a KeyNotFoundException from the lookup counts as the
                        // register being absent from the database.
                        try
                        {
                            register = dbm.Objects.GetRegisterById(repository, ID, DBOption.BY_IDS);
                        }
                        catch (KeyNotFoundException)
                        {
                            register = null;
                        }
                        if (register != null)
                        {
                            // Only the listed column names change the cached register. Each
                            // message is built before the assignment, so it carries both old and
                            // new values.
                            foreach (string column in this.Columns)
                            {
                                switch (column)
                                {
                                    case "Name":
                                        action?.Invoke(string.Format("REGISTER: {0}({1}) Name: ({2}) => ({3})", repositoryRegister.Name, repositoryRegister.ID, repositoryRegister.Name, register.Name));
                                        repositoryRegister.Name = register.Name;
                                        break;

                                    case "DisplayAs":
                                        action?.Invoke(string.Format("REGISTER: {0}({1}) DisplayAs: ({2}) => ({3})", repositoryRegister.Name, repositoryRegister.ID, repositoryRegister.DisplayAs, register.DisplayAs));
                                        repositoryRegister.DisplayAs = register.DisplayAs;
                                        break;

                                    case "Number":
                                        action?.Invoke(string.Format("REGISTER: {0}({1}) Number: ({2}) => ({3})", repositoryRegister.Name, repositoryRegister.ID, repositoryRegister.Number, register.Number));
                                        repositoryRegister.Number = register.Number;
                                        break;

                                    // A CameraID change copies four fields together: CameraNumber,
                                    // CameraID, VideoHQ and VideoLQ. The message logs all of these
                                    // except CameraID.
                                    case "CameraID":
                                        action?.Invoke(string.Format("REGISTER: {0}({1}) CameraNumber: ({2}) => ({3}) VideoHQ: ({4}) => ({5}) VideoLQ: ({6}) => ({7})", repositoryRegister.Name, repositoryRegister.ID, repositoryRegister.CameraNumber, register.CameraNumber, repositoryRegister.VideoHQ, register.VideoHQ, repositoryRegister.VideoLQ, register.VideoLQ));
                                        repositoryRegister.CameraNumber = register.CameraNumber;
                                        repositoryRegister.CameraID = register.CameraID;
                                        repositoryRegister.VideoHQ = register.VideoHQ;
                                        repositoryRegister.VideoLQ = register.VideoLQ;
                                        break;

                                    // The GUID is logged and then overwritten on the cached
                                    // register.
                                    case "RegisterGUID":
                                        action?.Invoke(string.Format("REGISTER: {0}({1}) GUID: ({2}) => ({3})", repositoryRegister.Name, repositoryRegister.ID, repositoryRegister.GUID, register.GUID));
                                        repositoryRegister.GUID = register.GUID;
                                        break;
                                }
                            }
                        }
                        else action?.Invoke(string.Format("REGISTER: does not exist ({0}) in database and has not been updated in repository", this.ID));
                    }
                    else action?.Invoke(string.Format("REGISTER: does not exist ({0}) in repository and has not been updated in repository", this.ID));
                }
            }
        }
    }
}
