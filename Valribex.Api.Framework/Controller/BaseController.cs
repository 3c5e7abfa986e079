/*
 * Base controller that maps service data into resources able to emit links, and checks inputs and
 * service results. Each Validate method first resets ValidationResult to null. When a check fails,
 * it returns false and leaves in ValidationResult the result for the action to return: 404 for a
 * null or empty service result, 400 for a null body, and 422 with the model state for invalid
 * input. CreateOutput builds each resource with the UrlHelper given to the constructor, so the
 * resource can build its own links.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Linq;

namespace Valribex.Api.Framework.Controller
{
    public class BaseController : Microsoft.AspNetCore.Mvc.Controller
    {
        public IActionResult ValidationResult { get; private set; }
        public IUrlHelper UrlHelper { get; private set; }
        public IMapper Mapper { get; private set; }

        public BaseController() { }
        public BaseController(IUrlHelper urlHelper, IMapper mapper)
        {
            Mapper = mapper;
            UrlHelper = urlHelper;
        }

        protected virtual TOut CreateOutput<TIn, TOut>(TIn input) where TOut : LinkedResourceBase, new()
        {
            // The new() constraint only promises a parameterless constructor, but Activator passes
            // UrlHelper here, so TOut also needs a constructor that accepts an IUrlHelper.
            var target = (TOut)System.Activator.CreateInstance(typeof(TOut), UrlHelper);
            // Mapping onto the existing target keeps the UrlHelper that the constructor set,
            // instead of letting AutoMapper create a new object without it.
            var mapped = Mapper.Map<TIn, TOut>(input, target);
            return Mapper.Map<TIn, TOut>(input, mapped);
        }

        protected virtual IEnumerable<TOut> CreateOutput<TIn, TOut>(IEnumerable<TIn> input) where TOut : LinkedResourceBase, new()
        {
            // An empty input gives an empty list; a null input throws when the foreach starts.
            IList<TOut> list = new List<TOut>();
            foreach (TIn o in input)
            {
                list.Add(CreateOutput<TIn, TOut>(o));
            }
            return list;
        }

        protected virtual bool ValidateServiceResponse<TData>(IList<TData> response)
        {
            ValidationResult = null;
            // A null list and an empty list are both treated as not found.
            if (response == null || !response.Any())
            {
                ValidationResult = NotFound();
                return false;
            }
            return true;

        }

        protected virtual bool ValidateServiceResponse<TData>(TData response)
        {
            ValidationResult = null;
            if (response == null)
            {
                ValidationResult = NotFound();
                return false;
            }
            return true;
        }
        protected virtual bool ValidateInput<TData>(TData data)
        {
            ValidationResult = null;
            if (data == null)
            {
                ValidationResult = BadRequest();
                return false;
            }
            // Model state is checked only once the data is known to be non-null;
            // ValidateModelState sets ValidationResult itself.
            if (!ValidateModelState())
            {
                return false;
            }
            return true;
        }

        protected virtual bool ValidateInput()
        {
            ValidationResult = null;
            if (!ValidateModelState())
            {
                return false;
            }
            return true;
        }

        private bool ValidateModelState()
        {
            if (!ModelState.IsValid)
            {
                // Gives status 422, with the model state errors as the response body.
                ValidationResult = new UnprocessableEntityObjectResult(ModelState);
                return false;
            }
            return true;
        }

    }
}
