/*
 * Plugs the Library's BOE text template library into the shared BusinessEntity manager, closed
 * over TextTemplateData and its buffer and edit context. The class adds only a private constructor
 * and the two accessors for parent.bOETextTemplates.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class BOETextTemplateManager : BusinessEntity<Library, 
                                                       		  BOETextTemplateLibrary,
                                                       		  BOETextTemplate,
                                                       		  TextTemplateData,
                                                              TextTemplateDataBuffer,
                                                              BOEditContext<TextTemplateDataBuffer>>.BMManager 
	{
		/// <summary>
		/// Private, so no outside code can create this manager with new.
		/// </summary>
		private BOETextTemplateManager() { }
	
		protected override BOETextTemplateLibrary GetCollectionValue(Library parent) 
		{
			return parent.bOETextTemplates;
		}		

		protected override void SetCollectionValue(Library parent, BOETextTemplateLibrary value) 
		{
			parent.bOETextTemplates = value;
		}
	}
}
