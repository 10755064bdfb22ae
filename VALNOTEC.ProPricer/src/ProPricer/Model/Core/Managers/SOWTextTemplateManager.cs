/*
 * Plugs the Library's SOW text template library into the generic BusinessEntity manager. It shares
 * TextTemplateData, TextTemplateDataBuffer and its edit context with BOETextTemplateManager. The
 * two differ only in the library type and the field parent.sOWTextTemplates.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class SOWTextTemplateManager : BusinessEntity<Library,
                                                      		 SOWTextTemplateLibrary,
                                                      		 SOWTextTemplate,
                                                      		 TextTemplateData,
                                                             TextTemplateDataBuffer,
                                                             BOEditContext<TextTemplateDataBuffer>>.BMManager 
	{
		/// <summary>
		/// Private, so this manager cannot be created with new from other classes.
		/// </summary>
		private SOWTextTemplateManager() { }
	
		protected override SOWTextTemplateLibrary GetCollectionValue(Library parent) 
		{
			return parent.sOWTextTemplates;
		}		

		protected override void SetCollectionValue(Library parent, SOWTextTemplateLibrary value) 
		{
			parent.sOWTextTemplates = value;
		}
	}
}
