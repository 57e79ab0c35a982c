namespace Alvezo.Apis.SelrolixActionMapping
{
    #pragma warning disable // Disable all warnings
    
    /// <remarks>This API endpoints are meant to be called from the admin component.</remarks>
    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public class EventMappingsController : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        private IEventMappingsController _implementation;

        public EventMappingsController(IEventMappingsController implementation)
        {
            _implementation = implementation;
        }
        
        /// <remarks>Gets all EventMappings</remarks>
        [Alvezo.Shared.Modules.MicroUi.Attributes.OperationFeatureAttribute(new System.Type[] { typeof(IRequireSetupAccessOperationFeature) })]
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("EventMappings", Name = "getEventMappings")]
        public System.Threading.Tasks.Task<GetEventMappingsResult> GetEventMappings(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            return _implementation.GetEventMappingsAsync(cancellationToken);
        }

        /// <remarks>Creates an EventMapping</remarks>
        [Alvezo.Shared.Modules.MicroUi.Attributes.OperationFeatureAttribute(new System.Type[] { typeof(IRequireSetupAccessOperationFeature) })]
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [Microsoft.AspNetCore.Mvc.Route("EventMappings", Name = "createEventMapping")]
        public System.Threading.Tasks.Task<CreateEventMappingResult> CreateEventMapping([Microsoft.AspNetCore.Mvc.FromBody] CreateEventMappingRequest createEventMappingRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            return _implementation.CreateEventMappingAsync(createEventMappingRequest, cancellationToken);
        }

        /// <remarks>Deletes EventMappings with the given id / ids</remarks>
        [Alvezo.Shared.Modules.MicroUi.Attributes.OperationFeatureAttribute(new System.Type[] { typeof(IRequireSetupAccessOperationFeature) })]
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Microsoft.AspNetCore.Mvc.Route("EventMappings", Name = "deleteEventMappings")]
        public System.Threading.Tasks.Task<DeleteEventMappingsResult> DeleteEventMappings([Microsoft.AspNetCore.Mvc.FromBody] System.Collections.Generic.List<System.Guid> deleteEventMappingsRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            return _implementation.DeleteEventMappingsAsync(deleteEventMappingsRequest, cancellationToken);
        }

        /// <remarks>Gets the EventMapping with the given id</remarks>
        [Alvezo.Shared.Modules.MicroUi.Attributes.OperationFeatureAttribute(new System.Type[] { typeof(IRequireSetupAccessOperationFeature) })]
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("EventMappings/{id}", Name = "getEventMappingById")]
        public System.Threading.Tasks.Task<GetEventMappingByIdResult> GetEventMappingById([Microsoft.AspNetCore.Mvc.ModelBinding.BindRequired] System.Guid id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            return _implementation.GetEventMappingByIdAsync(id, cancellationToken);
        }

        /// <remarks>Updates the EventMapping with the given id</remarks>
        [Alvezo.Shared.Modules.MicroUi.Attributes.OperationFeatureAttribute(new System.Type[] { typeof(IRequireSetupAccessOperationFeature) })]
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("EventMappings/{id}", Name = "updateEventMapping")]
        public System.Threading.Tasks.Task<UpdateEventMappingResult> UpdateEventMapping([Microsoft.AspNetCore.Mvc.ModelBinding.BindRequired] System.Guid id, [Microsoft.AspNetCore.Mvc.FromBody] EventMappingUpdateData updateEventMappingRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            return _implementation.UpdateEventMappingAsync(id, updateEventMappingRequest, cancellationToken);
        }

        /// <remarks>Deletes the EventMapping with the given id</remarks>
        [Alvezo.Shared.Modules.MicroUi.Attributes.OperationFeatureAttribute(new System.Type[] { typeof(IRequireSetupAccessOperationFeature) })]
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Microsoft.AspNetCore.Mvc.Route("EventMappings/{id}", Name = "deleteEventMapping")]
        public System.Threading.Tasks.Task<DeleteEventMappingResult> DeleteEventMapping([Microsoft.AspNetCore.Mvc.ModelBinding.BindRequired] System.Guid id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            return _implementation.DeleteEventMappingAsync(id, cancellationToken);
        }

    }
}
