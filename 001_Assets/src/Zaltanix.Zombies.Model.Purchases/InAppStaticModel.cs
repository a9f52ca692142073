/*
 * Extends the core in-app and in-game static models; the in-game one exposes its id through the
 * MVC model interface.
 */
using System;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Zombies.Model.Purchases
{
    public class InAppStaticModel : zaltanix.corebase.InAppStaticModel
    {
        public Boolean most_popular;
    	public Boolean best_offer;
	}

	public class InGameStaticModel : zaltanix.corebase.InGameStaticModel, IModel
	{
		public string Id
		{
			get { return id; }
			set { id = value; }
		}
	}
}
