def RunCommand(is_interactive)
    return 0
