/*
 * Declares read-only department calls, listing all departments or fetching one by ID, with no add,
 * modify or remove.
 */
#pragma warning disable 1591

namespace SolriVan.iService.WebService.Services {
    public interface IDepartments {
        SolriVan.iService.WebService.Services.Departments.DepartmentsGetAllResult DepartmentsGetAll();
        
        SolriVan.Shared.iService.Objects.Departments.DepartmentsGetByIDResult DepartmentsGetByID(string departmentID);
    }
}

#pragma warning restore 1591
