using Valribex.Api.Framework.Controller;
using Microsoft.AspNetCore.JsonPatch;
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using AutoMapper;
using SOLTETEC.LinkedIn.Repository.Interfaces;
using LinkedIn.BusinessObjects;
using LinkedIn.Api.Models;
using System.Collections.Generic;
using Newtonsoft.Json;
using SOLTETEC.LinkedIn.BusinessServices.Interfaces;
using LinkedIn.BusinessObjects.Implementations;

namespace LinkedIn.Api.Controllers
{
/// <summary>
/// Configuration Controller
/// </summary>
[ApiVersion("1.0")]
[Route("v{version:apiVersion}/api/[controller]/")]
public class ConfigurationController : BaseController
{
    private readonly ILandingPageRepository _configRepository;
    private readonly IWebhookApiService _webhookApiService;
    private readonly IMapper _mapper;

    public ConfigurationController(ILandingPageRepository configRepository,
    IMapper mapper,
    IWebhookApiService webhookApiService)
    {
        _configRepository = configRepository;
        _mapper = mapper;
        _webhookApiService = webhookApiService;

    }
    /// <summary>
    /// Returns a configuration by Reference.
    /// </summary>
    /// <param name="configReference">Reference to identify a configuration.</param>
    /// <returns>Configuration</returns>
    [HttpGet("{configReference}/LandingPage", Name = "ConfigGet")]
    public IActionResult Get([FromRoute][Required]Guid configReference)
    {
        if (!ValidateInput()) return ValidationResult;
        var config = _configRepository.Get(configReference);

        if (config == null) return NotFound();
        var model = _mapper.Map<LandingPage, LandingPageDto>(config);

        return Ok(model);
    }
    /// <summary>
    /// Returns a list of configurations.
    /// </summary>
    /// <param name="clientReference">A Client Reference can be pass as a parameter.</param>
    /// <param name="targetReference">A Target Reference can be inform as a parameter when needed.</param>
    /// <returns>List of Configurations.</returns>
    [HttpGet("{clientReference}", Name = "ConfigurationList")]
    public IActionResult Get([FromRoute][Required]string clientReference,
     [FromQuery] string targetReference)
    {
        if (!ValidateInput()) return ValidationResult;

        var configurations = _configRepository.Get(clientReference, targetReference);

        if (configurations == null) return NotFound();

        // The list overload returns JSON text, which is deserialized here rather than mapped. A
        // null result means 404.
        var models = JsonConvert.DeserializeObject<List<LandingPageGetDto>>(configurations);

        return Ok(models);
    }
    /// <summary>
    /// Insert a new configuration.  
    /// </summary>
    /// <param name="data">Configuration parameters.</param>
    /// <returns>Reference of the new configuration.</returns> 
    [HttpPost("LandingPage", Name = "ConfigPost")]
    public IActionResult Post([FromBody][Required]LandingPageDto data)
    {
        if (!ValidateInput(data)) return ValidationResult;

        var model = _mapper.Map<LandingPageDto, LandingPage>(data);
        // The webhook request is mapped from the model before the save, so it carries the
        // configuration as submitted. It is sent only when the repository reports success.
        var newRequest = _mapper.Map<LandingPage, WebhookRequest>(model);
        var result = _configRepository.Post(model);

        // The repository result is a status code. 1 saves and notifies the webhook, 255 is
        // answered as a duplicate, and any other value gives a bare 400 with no webhook call.
        if (result == 1)
        {
            // The webhook is keyed by the capture form's account id as text, so CaptureForm must
            // be set on every saved configuration.
            _webhookApiService.Post(model.CaptureForm.AccountId.ToString(), newRequest);

            return Ok(model.ConfigReference);
        }
        else if (result == 255)
        {
            return BadRequest("Duplicate Configuration.");
        }
        else
        {
            return BadRequest();
        }


    }

    /// <summary>
    /// Partially updates a configuration.
    /// Documentation: JSON Patch specification at http://jsonpatch.com
    /// </summary>
    /// <param name="configReference">Identifies the configuration to be updated</param>
    /// <param name="data">JSON Patch object that contains all the updates for that configuration.</param>
    /// <returns>Ok</returns>
    [HttpPatch("{configReference}/LandingPage", Name = "ConfigPatch")]
    public IActionResult Patch([FromRoute][Required] Guid configReference,
    [FromBody][Required]JsonPatchDocument<LandingPagePatchDto> data)
    {
        if (!ValidateInput(data)) return ValidationResult;
        var model = _configRepository.Get(configReference);

        if (model == null) return NotFound();

        // The patch runs on a DTO copy, so operations can only reach members that
        // LandingPagePatchDto exposes.
        var patchObjectModel = _mapper.Map<LandingPagePatchDto>(model);

        // ApplyTo writes operation errors into ModelState instead of throwing. The second
        // ValidateInput call turns them into the response before anything is mapped back or saved.
        data.ApplyTo(patchObjectModel, ModelState);
        if (!ValidateInput()) return ValidationResult;

        // This maps onto the loaded entity, so fields the DTO does not carry keep their stored
        // values.
        _mapper.Map(patchObjectModel, model);

        var result = _configRepository.Patch(model);
        
        if(!ValidateServiceResponse(result)) 
        {
            return ValidationResult;
        }
        return NoContent();
    }

    /// <summary>
    /// Update a configuration.
    /// </summary>
    /// <param name="configReference">Identifies the configuration to be updated</param>
    /// <param name="data">JSON object that contains all the updates for that configuration.</param>
    /// <returns>Ok</returns>
    [HttpPut("{configReference}/LandingPage", Name = "ConfigPut")]
    public IActionResult Put([FromRoute][Required] Guid configReference, [FromBody][Required]LandingPagePatchDto data)
    {
        if (!ValidateInput(data)) return ValidationResult;
        var model =         _configRepository.Get(configReference);
        if (model == null) return NotFound();
        var partialModel = _mapper.Map<LandingPage>(data);
        //update the legit properties
        if(partialModel.ConnectionReference != Guid.Empty)
        model.ConnectionReference = partialModel.ConnectionReference;
        if(partialModel.Status != BusinessObjects.Enumerators.ConfigStatus.None)
        model.Status = partialModel.Status;
        model.LeadTestStatus = partialModel.LeadTestStatus;
        if(partialModel.CaptureForm != null)
        model.CaptureForm = partialModel.CaptureForm;

         // This is mapped after the merge, so the webhook receives the merged configuration.
         var newRequest = _mapper.Map<LandingPage, WebhookRequest>(model);
        var result = _configRepository.Patch(model);

        if (result == 1)
        {
            _webhookApiService.Post(model.CaptureForm.AccountId.ToString(), newRequest);

            return NoContent();
        }
        else if (result == 255)
        {
            return BadRequest("Duplicate Configuration.");
        }
        else
        {
            return BadRequest();
        }
    }


}
}
