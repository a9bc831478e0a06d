using System;
using System.Collections.Generic;
using System.Linq;
using CalroVex.CommonComponents.General;


namespace CalroVex.VelroLio.SupportClasses.ScalarWrappers
{
    public class ScalarPropertyList<T> : List<T> where T : IScalarProperty
    {
        public delegate void MissingScalarHandler(Guid scalarId);

        public event MissingScalarHandler OnGettingScalarProperty;

		// Have to provide this method in addition to the one on List so that the view model can access the view properties by name
		// For an example see MethodDevUnitsConditionsHeaderViewModel.xaml
		public T this[string scalarConstantName]
		{
			get
			{
				Guid scalarId = ScalarManager2.Instance.Lookup(scalarConstantName);
                if (OnGettingScalarProperty != null)
                    OnGettingScalarProperty(scalarId);
				return this.FirstOrDefault(x => x.ScalarReference.Id == scalarId);
			}
		}
    }
}
