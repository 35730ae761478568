using System;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace Zendador.FlashCards.Website.Models
{
    /// <summary>
    /// The view model for a Question.
    /// </summary>
    public class QuestionViewModel
    {
        /// <summary>
        /// The primary key for this Question.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// The questionText.
        /// </summary>
        public string QuestionText { get; set; }

        /// <summary>
        /// The sort order of this Question, within a Group.
        /// </summary>
        [Display(Name="Order")]
        public int SortOrder { get; set; }

        /// <summary>
        /// The <see cref="T:Zendador.FlashCards.Website.Models.QuestionGroup"/> 
        /// to which this Question belongs.
        /// </summary>
        [Display(Name = "Question Group")]
        public string Group { get; set; }

        /// <summary>
        /// The <see cref="T:Zendador.FlashCards.Website.Models.QuestionType"/>
        /// of this Question.
        /// </summary>
        [Display(Name = "Type")]
        public string Type { get; set; }

        /// <summary>
        /// The Question's image.
        /// </summary>
        public byte[] Image { get; set; }
    }
}
