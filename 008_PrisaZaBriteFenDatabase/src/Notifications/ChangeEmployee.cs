/*
 * Mirrors employee change notifications into the repository's Employees dictionary and uses the
 * labor context to read current rows. Insert adds an employee only when its location is already in
 * repository.Locations. Update copies just Name and DisplayAs onto the stored object. Outcomes go
 * to the optional action callback.
 */
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using System;
using System.Collections.Generic;
using System.Linq;
namespace PrisaZa.BriteFen.Database.Notifications
{
    public class ChangeEmployee : DBChange
    {
        public override void Delete(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            if (repository.Employees.ContainsKey(ID))
            {
                var employee = repository.Employees[ID];
                // A key that maps to a null entry is neither removed nor logged; the method just
                // ends.
                if (employee != null)
                {
                    action?.Invoke($"EMPLOYEE: {employee.Name}({employee.ID}) has been deleted from repository.");
                    repository.Employees.Remove(ID);
                    return;
                }
            }
            else
            {
                action?.Invoke($"EMPLOYEE: does not exist ({ID}) in repository and has not been removed from repository");
            }
        }
        public override void Insert(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            if (!repository.Employees.ContainsKey(ID))
            {
                var employee = dbm.Labor.GetEmployeeById(repository, ID, DBOption.BY_IDS);
                if (employee != null)
                {
                    // An employee whose Location is null is skipped silently: nothing is added and
                    // nothing is logged.
                    if (employee.Location != null)
                    {
                        // The location must already be loaded. Otherwise the employee is rejected
                        // rather than added with a location the repository lacks.
                        if (repository.Locations.ContainsKey(employee.Location.ID))
                        {
                            // Unlike ChangeDiscount, the key here is the notification ID, not the
                            // fetched object's ID.
                            repository.Employees.Add(ID, employee);
                            action?.Invoke($"EMPLOYEE: {employee.Name}({employee.ID}) has been inserted into repository.");
                            return;
                        }

                        else
                        {
                            action?.Invoke($"EMPLOYEE: {employee.Name}({employee.ID}) has not been inserted into repository. Location ({employee.Location.ID}) does not exist in repository.");
                            return;
                        }
                    }
                }
                else
                {
                    action?.Invoke($"EMPLOYEE: does not exist ({ID}) in database and has not been inserted into repository.");
                    return;
                }
            }
            else
            {
                var employee = repository.Employees[ID];
                // The null-conditional handles a key stored with a null entry, which prints an
                // empty name.
                action?.Invoke($"EMPLOYEE: {employee?.Name}({ID}) has already been loaded into repository.");
            }
        }
        public override void Update(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            if (IsImportantUpdate(Columns))
            {
                if (repository.Employees.ContainsKey(ID))
                {
                    var storedEmployee = repository.Employees[ID];
                    // A null stored entry is reported the same way as a missing key.
                    if (storedEmployee != null)
                    {

                        var employee = dbm.Labor.GetEmployeeById(repository, ID, DBOption.BY_IDS);
                        if (employee != null)
                        {
                            // Columns other than Name and DisplayAs are ignored. Each copied value
                            // is logged old => new before it is assigned.
                            foreach (var column in Columns)
                            {
                                switch (column)
                                {
                                    case "Name":
                                        action?.Invoke($"EMPLOYEE: {storedEmployee.Name}({storedEmployee.ID}) Name: ({storedEmployee.Name}) => ({employee.Name})");
                                        storedEmployee.Name = employee.Name;
                                        break;
                                    case "DisplayAs":
                                        action?.Invoke($"EMPLOYEE: {storedEmployee.Name}({storedEmployee.ID}) DisplayAs: ({storedEmployee.DisplayAs}) => ({employee.DisplayAs})");
                                        storedEmployee.DisplayAs = employee.DisplayAs;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            action?.Invoke($"EMPLOYEE: does not exist ({ID}) in database and has not been updated in repository");
                            return;
                        }
                    }
                    else
                    {
                        action?.Invoke($"EMPLOYEE: does not exist ({ID}) in repository and has not been updated in repository");
                        return;
                    }
                }
                else
                {
                    action?.Invoke($"EMPLOYEE: does not exist ({ID}) in repository and has not been updated in repository");
                }
            }
        }
    }
}
