using Valribex.Api.Framework.Controller;
using Microsoft.AspNetCore.JsonPatch;
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using AutoMapper;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using LinkedIn.BusinessObjects;
using LinkedIn.Api.Models;
using SOLTETEC.LinkedIn.BusinessServices.Interfaces;
using LinkedIn.BusinessObjects.Implementations;

namespace LinkedIn.Api.Controllers
{
    /// <summary>
    /// Connection controller
    /// </summary>
    [ApiVersion("1.0")]
    [Route("v{version:apiVersion}/api/[controller]/")]
    public class ConnectionController : BaseController
    {
        private readonly ILinkedinApiService _linkedinApiService;
        private readonly IConnectionRepository _connectionRepository;
        private readonly IMapper _mapper;

        public ConnectionController(ILinkedinApiService linkedinApiService,
        IConnectionRepository connectionRepository,
        IMapper mapper)
        {
            _connectionRepository = connectionRepository;
            _linkedinApiService = linkedinApiService;
            _mapper = mapper;
        }
        /// <summary>
        /// Authorize a connection to linkedin lead.gen api.
        /// </summary>
        /// <returns>Reference of the new connection.</returns>
       
        [HttpPost(Name = "CreateConnection")]
        public IActionResult Post([FromBody] [Required] ConnectionDto data)
        {
            if (!ValidateInput(data)) return ValidationResult;

            var dao = _mapper.Map<ConnectionDto, Connection>(data);

           // The repository response is checked by ValidateServiceResponse, and on success the
           // same object becomes the response body.
           var connection = _connectionRepository.Post(dao);
            
              if(!ValidateServiceResponse(connection)) 
            {
                return ValidationResult;
            }

            return Ok(connection);
        }
        /// <summary>
        /// Partially updates a connection.
        /// Documentation: JSON Patch specification at http://jsonpatch.com
        /// </summary>
        /// <param name="connectionReference">Connection reference as the key of the object.</param>
        /// <param name="data">Undefined data object to be used a reference for patch.</param>
        /// <returns>ok.</returns>
        [HttpPatch("{connectionReference}", Name = "UpdateConnection")]
        public IActionResult Patch([FromRoute] [Required] Guid connectionReference,
        [FromBody] [Required] JsonPatchDocument<ConnectionDto> data)
        {
            if (!ValidateInput(data)) return ValidationResult;

            var model = _connectionRepository.Get(connectionReference);
            if (model == null) return NotFound();

            // The patch targets a ConnectionDto copy, so only members exposed by that DTO can be
            // altered by the operations.
            var dtoModel = _mapper.Map<ConnectionDto>(model);
            // ApplyTo reports operation errors through ModelState, and the following ValidateInput
            // call stops the request before the entity is changed or saved.
            data.ApplyTo(dtoModel, ModelState);
            if (!ValidateInput()) return ValidationResult;

            // Mapping onto the loaded entity keeps values for members the DTO does not carry.
            _mapper.Map(dtoModel, model);
            var result = _connectionRepository.Patch(model);
            
            if(!ValidateServiceResponse(result)) 
            {
                return ValidationResult;
            }

            return NoContent();

        }

        /// <summary>
        /// Update a connection.  
        /// </summary>
        /// <param name="connectionReference">Connection reference as the key of the object</param>
        /// <param name="data">Object with the connection properties wich needs to be updated.</param>
        /// <returns>Ok.</returns>
        [HttpPut("{connectionReference}", Name = "PutConnection")]
        public IActionResult Put([FromRoute] [Required] Guid connectionReference,
         [FromBody] [Required] ConnectionPutDto data)
        {
            if (!ValidateInput(data)) return ValidationResult;
            var conn = _connectionRepository.Get(connectionReference);
            if (conn == null) return NotFound();
            var partialModel = _mapper.Map<ConnectionPutDto, Connection>(data);
            // Configuration is always replaced by the request value, even when it is absent.
            // Status is copied only when the request Status is not None.
            conn.Configuration = partialModel.Configuration;
            // The check reads data.Status but the value comes from partialModel.Client, so the
            // mapping must populate Client whenever Status is supplied.
            if(data.Status != BusinessObjects.Enumerators.ConfigStatus.None)
            conn.Client.Status = partialModel.Client.Status;

            var result = _connectionRepository.Patch(conn);
            
            if(!ValidateServiceResponse(result)) 
            {
                return ValidationResult;
            }

            return NoContent();
        }

        /// <summary>
        /// Test a lead using a given connection.
        /// </summary>
        /// <param name="connectionReference">Reference of an existing connection</param>
        /// <param name="data">Composed object with all the information needed to pull a lead on linkedin lead.gen api.</param>
        /// <returns>The captured lead. Status Ok.</returns>
        [HttpPost("{connectionReference}/TestLead", Name = "TestLeadPost")]
        public IActionResult Post([FromRoute] [Required] Guid connectionReference,
        [FromBody] [Required] Api.Model.TestLeadDto data)
        {
            // The Form holds only the form and account ids from the request. This same instance is
            // returned as the body when GetTestLead returns true. False yields 204 with no body.
            var captureForm = new BusinessObjects.Implementations.Form{FormId = data.FormId, AccountId = data.AccountId} ;
            
            if(_linkedinApiService.GetTestLead(connectionReference, captureForm)) return Ok(captureForm);
        
            return NoContent();
        }
        /// <summary>
        /// Get a list of accounts.
        /// </summary>
        /// <param name="connectionReference">Unique identifier for the connection.</param>
        /// <returns>Status Ok with object containing all the captured accounts.</returns>
        [HttpGet("{connectionReference}/Account", Name = "AccountList")]
        public IActionResult Get([FromRoute] [Required] Guid connectionReference)
        {
            // The service result is returned as is, and this action has no 404 path for an unknown
            // connection.
            return Ok(_linkedinApiService.GetAccountList(connectionReference));
        }

        /// <summary>
        /// Get a list of accounts form.
        /// </summary>
        /// <param name="connectionReference">Unique identifier for the connection.</param>
        /// <param name="accountId">Account Id to filter forms.</param>
        /// <returns>Status Ok with object containing all the captured forms.</returns>
        [HttpGet("{connectionReference}/Account/{accountId}/Form", Name = "FormList")]
        public IActionResult Get([FromRoute] [Required] Guid connectionReference, [FromRoute] [Required] string accountId)
        {
            // accountId stays a route string and is passed to the service unparsed.
            return Ok(_linkedinApiService.GetFormList(connectionReference, accountId));
        }


    }
}
