/*
 * Serves the lookup lists for the registration form, building each list the first time its
 * property is read and handing back that same cached list afterwards. Only countries are sorted,
 * using the default ordering of Country; every other list keeps the order its source yields.
 */
using System.Collections.Generic;
using System.Linq;

namespace EtoUI.Model
{
  public class DbContext
  {
    List<Country> countries;

    public IEnumerable<Country> Countries
    {
      get
      {
        if ( countries == null ) {
          // Sorting happens once, on the cached list, so later reads get the sorted order without
          // sorting again.
          countries = Country.GetCountries().ToList();
          countries.Sort();
        }
        return countries;
      }
    }

    List<State> states;
    public IEnumerable<State> States
    {
      get { return states ?? ( states = State.GetStates().ToList() ); }
    }

    List<Profession> professions;
    public IEnumerable<Profession> Professions
    {
      get { return professions ?? ( professions = Profession.GetProfessions().ToList() ); }
    }

    List<Discipline> disciplines;
    public IEnumerable<Discipline> Disciplines
    {
      get { return disciplines ?? ( disciplines = Discipline.GetDisciplines().ToList() ); }
    }

    List<ExternalProduct> externalProducts;
    public IEnumerable<ExternalProduct> ExternalProducts
    {
      get { return externalProducts ?? ( externalProducts = ExternalProduct.GetExternalProducts().ToList() ); }
    }
  }
}
