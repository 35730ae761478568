using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Zendador.FlashCards.Website.Models;
using Zendador.FlashCards.Website.Utilities;

namespace Zendador.FlashCards.Website.Controllers
{
    /// <summary>
    /// Provides the view logic for the management of Question entities.
    /// </summary>
    public class QuestionsController : Controller
    {
        /// <summary>
        /// Redirects to the <see cref="M:Edit(int)"/> action.
        /// </summary>
        public ActionResult Index()
        {
            // Always goes to the question with id 1.
            return RedirectToAction("Edit", new { id = 1 });
        }

        /// <summary>
        /// Provides the view for editing a single Question.
        /// </summary>
        /// <param name="id">The primary key value of a Question.</param>
        public ActionResult Edit(int id)
        {
            // Sample values stand in for a stored Question; the id argument is not used to look
            // one up.
            var question = new QuestionViewModel
            {
                ID = 1,
                QuestionText = "asdf",
                Type = "qwerty",
                SortOrder = 2,
                Group = "xyz"
            };

            // Get the list of groups. Select the one that the current
            // Question belongs to.
            SetGroupList(question.Group);

            // Get the list of types. Select the one that the current
            // Question is of.
            SetTypeList(question.Type);

            return View(question);
        }

        /// <summary>
        /// Provides the view logic for updating a Question.
        /// </summary>
        /// <param name="id">The primary key of a Question.</param>
        /// <param name="questionImage">
        /// The uploaded image file.</param>
        [HttpPost, ActionName("Edit")]
        public ActionResult EditPost(int id, IEnumerable<HttpPostedFileBase> questionImage)
        {
            // Starts from the same sample values, so any field missing from the form keeps its
            // sample value after TryUpdateModel.
            var question = new QuestionViewModel
            {
                ID = 1,
                QuestionText = "asdf",
                Type = "qwerty",
                SortOrder = 2,
                Group = "xyz"
            };

            // Populate the Question from our form data.
            TryUpdateModel(question);

            // Get the file (if there is one) as a byte array.
            if (questionImage != null && questionImage.Count(f => f != null) == 1)
            {
                // Only exactly one uploaded file is taken; none or several leave Image unset.
                HttpPostedFileBase file = questionImage.First(f => f != null);
                question.Image = file.GetFileBytes();
            }

            // Revalidate the Question.
            TryValidateModel(question);

            // On success the user is sent back to Index, which redirects to Edit again.
            if (ModelState.IsValid)
            {
                return RedirectToAction("Index");
            }

            // Get the list of groups. Select the one that the current
            // Question belongs to.
            SetGroupList(question.Group);

            // Get the list of types. Select the one that the current
            // Question is of.
            SetTypeList(question.Type);

            // No model is passed, so the view renders from ModelState and the ViewData lists.
            return View();
        }

        /// <summary>
        /// Stores the group choices under the "Group" key, matching the property name so the view's
        /// dropdown for Group finds them.
        /// </summary>
        private void SetGroupList(string selectedGroupName)
        {
            // If the selected name is not in this list, no item is marked selected.
            string[] groups = new[] { "one", "xyz", "two", "three" };
            var selectList = groups
                .Select(group =>
                    new SelectListItem
                    {
                        Value = group,
                        Text = group,
                        Selected = (group == selectedGroupName)
                    })
                .ToList();
            this.ViewData["Group"] = selectList;
        }

        /// <summary>
        /// Same pattern as SetGroupList, stored under the "Type" key.
        /// </summary>
        private void SetTypeList(string selectedTypeName)
        {
            string[] types = new[] { "one", "two", "qwerty", "three" };
            var selectList = types
                .Select(type =>
                    new SelectListItem
                    {
                        Value = type,
                        Text = type,
                        Selected = (type == selectedTypeName)
                    })
                .ToList();
            this.ViewData["Type"] = selectList;
        }
    }
}
